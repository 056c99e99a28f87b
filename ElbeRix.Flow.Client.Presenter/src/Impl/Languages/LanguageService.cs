/*
 * Keeps the chosen language code in the settings store and points the resolver at matching
 * translations.
 */
using ElbeRix.Flow.Client.Presenter.Languages;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Strings;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Languages;

/// <summary>
/// Switches the resolver's translations; the choice is kept under the store's language key.
/// </summary>
public class LanguageService(ITranslatedStringsResolver translatedStringsResolver, ISettingsStore settingsStore) : ILanguageService
{
    public const string LanguageKey = "LanguageKey";

    /// <summary>
    /// With nothing stored, the resolver keeps its current language.
    /// </summary>
    public void ApplyStoredLanguage() => settingsStore.GetString(LanguageKey).IfSome(Show);

    public void ChangeLanguage(string languageCode)
    {
        // Stored before showing, so the choice is kept even when it equals the current language.
        settingsStore.PutString(LanguageKey, languageCode);
        Show(languageCode);
    }

    private void Show(string languageCode)
    {
        // A code equal to the current one builds no new Translations.
        if (languageCode != translatedStringsResolver.GetCurrentLanguageCode())
            translatedStringsResolver.SetNewTranslation(new Translations(languageCode));
    }
}
