using System.Globalization;
using ElbeRix.Flow.Client.Presenter.Languages;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Settings;

/// <summary>
/// The languages the client ships (each named in its own language) and the scripts' local storage.
/// </summary>
public class SettingsViewBridge(IFlowScriptLocalStorageProvider flowScriptLocalStorageProvider)
{
    public IReadOnlyCollection<LanguageModel> GetLanguages() =>
        [.. Translations.GetLanguageCodes().Select(code => new LanguageModel(code, CultureInfo.GetCultureInfo(code).NativeName))];

    public ValueTask ClearFlowScriptLocalStorage() => flowScriptLocalStorageProvider.Clear();
}
