/*
 * Texts of the My data screen: its local data and sync work sections, download and sync states
 * such as pending, syncing, synced, skipped or errored, expiry, and showing more or less.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.MyData;

public interface IMyDataStrings : IStrings
{
    string DownloadEverything { get; }
    string DownloadRequired { get; }
    string Downloading { get; }
    string Error { get; }
    string Errored { get; }
    string Expired { get; }
    string Expires { get; }
    string LocalData { get; }
    string LocalDataInfoText { get; }
    string MissingData { get; }
    string MyData { get; }
    string PartiallySynced { get; }
    string Pending { get; }
    string ReadyToUse { get; }
    string ShowLess { get; }
    string ShowMore { get; }
    string Skipped { get; }
    string Started { get; }
    string SyncWork { get; }
    string SyncWorkInfoText { get; }
    string Synced { get; }
    string Syncing { get; }
    string UnresolvedErrors { get; }
}
