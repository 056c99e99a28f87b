/*
 * Gives the app tile its update texts. Each property is a getter, so every read asks Translations
 * again by an "Application." key and passes the English text beside it.
 */
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Home;

public sealed class ApplicationStrings(Translations translations) : IApplicationStrings
{
    public string DownloadingUpdateText => translations.Translate("Application.DownloadingUpdateText", "Downloading update...");
    public string NewVersionAvailableUpdateText => translations.Translate("Application.NewVersionAvailableUpdateText", "A new version is available.");
    public string UpdateText => translations.Translate("Application.UpdateText", "Update");
}
