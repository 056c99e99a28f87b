/*
 * Supplies the texts of the my-data screens, for local data and sync work alike. Each property
 * passes a key with the MyData prefix and an English text to Translations.Translate. Nothing is
 * cached: every property read calls Translate again, so a text follows whatever Translations
 * returns at that moment.
 */
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.MyData;

public sealed class MyDataStrings(Translations translations) : IMyDataStrings
{
    /// <summary>
    /// Each key here is MyData. followed by the property's name; renaming a property does not
    /// change its key.
    /// </summary>
    public string DownloadEverything => translations.Translate("MyData.DownloadEverything", "Download everything");
    public string DownloadRequired => translations.Translate("MyData.DownloadRequired", "Download required");
    public string Downloading => translations.Translate("MyData.Downloading", "Downloading...");
    /// <summary>
    /// Error and Errored are separate keys with separate texts, the second reading Failed in
    /// English.
    /// </summary>
    public string Error => translations.Translate("MyData.Error", "Error");
    public string Errored => translations.Translate("MyData.Errored", "Failed");
    public string Expired => translations.Translate("MyData.Expired", "Expired");
    /// <summary>
    /// Holds a {0} slot the caller fills in, e.g. with string.Format, the same way as Started
    /// below.
    /// </summary>
    public string Expires => translations.Translate("MyData.Expires", "Expires {0}");
    public string LocalData => translations.Translate("MyData.LocalData", "Local data");
    public string LocalDataInfoText => translations.Translate("MyData.LocalDataInfoText", "Data that apps keep on this device for offline use.");
    public string MissingData => translations.Translate("MyData.MissingData", "Missing data");
    public string MyData => translations.Translate("MyData.MyData", "My data");
    public string PartiallySynced => translations.Translate("MyData.PartiallySynced", "Partially synced");
    public string Pending => translations.Translate("MyData.Pending", "Pending");
    public string ReadyToUse => translations.Translate("MyData.ReadyToUse", "Ready to use");
    public string ShowLess => translations.Translate("MyData.ShowLess", "Show less");
    public string ShowMore => translations.Translate("MyData.ShowMore", "Show more");
    public string Skipped => translations.Translate("MyData.Skipped", "Skipped");
    public string Started => translations.Translate("MyData.Started", "Started {0}");
    public string SyncWork => translations.Translate("MyData.SyncWork", "Sync work");
    public string SyncWorkInfoText => translations.Translate("MyData.SyncWorkInfoText", "Work done offline that waits to be sent to the server.");
    public string Synced => translations.Translate("MyData.Synced", "Synced");
    public string Syncing => translations.Translate("MyData.Syncing", "Syncing...");
    public string UnresolvedErrors => translations.Translate("MyData.UnresolvedErrors", "Unresolved errors");
}
