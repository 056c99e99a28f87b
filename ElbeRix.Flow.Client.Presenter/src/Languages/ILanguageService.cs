namespace ElbeRix.Flow.Client.Presenter.Languages;

/// <summary>
/// The language the client shows its texts in.
/// </summary>
public interface ILanguageService
{
    /// <summary>
    /// Shows the texts in the language the user chose last (kept in the settings store).
    /// </summary>
    void ApplyStoredLanguage();

    /// <summary>
    /// Keeps the choice and shows the texts in that language.
    /// </summary>
    void ChangeLanguage(string languageCode);
}
