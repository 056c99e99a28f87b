/*
 * Texts for an app's update states: downloading, new version, update.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Home;

public interface IApplicationStrings : IStrings
{
    string DownloadingUpdateText { get; }
    string NewVersionAvailableUpdateText { get; }
    string UpdateText { get; }
}
