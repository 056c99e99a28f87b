namespace ElbeRix.Flow.Strings;

/// <summary>
/// The translations of one language.
/// </summary>
public sealed class Translations(string languageCode = "en")
{
    public string GetCurrentLanguageCode() => languageCode;
}
