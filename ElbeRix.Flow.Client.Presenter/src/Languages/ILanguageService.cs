namespace ElbeRix.Flow.Client.Presenter.Languages;

/// <summary>
/// The language the client shows its texts in.
/// </summary>
public interface ILanguageService;
