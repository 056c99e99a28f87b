/*
 * Pairs a language code with a name for that language.
 */
namespace ElbeRix.Flow.Client.Presenter.Languages;

public record LanguageModel(string Code, string Name);
