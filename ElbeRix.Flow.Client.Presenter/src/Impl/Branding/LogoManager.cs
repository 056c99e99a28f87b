using Client.Core;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Shared.Branding;

namespace ElbeRix.Flow.Client.Presenter.Impl.Branding;

/// <summary>
/// Downloads organisations' logos through the load manager, which starts no second download of a
/// logo while one runs or within the logo's max age of the last, and tells of each finished one.
/// </summary>
public class LogoManager(LoadManager<OrganizationId> loadManager, ILogoDownloader logoDownloader, ICancellationStateQuerist cancellationStateQuerist)
{
    public void Download(IEnumerable<OrganizationId> organizations)
    {
        foreach (var organization in organizations)
            loadManager.Refresh(organization, id => logoDownloader.Download(id, cancellationStateQuerist.GetToken()));
    }

    public bool IsDownloading() => loadManager.IsDownloading();

    /// <summary>
    /// Tells of each finished logo download and whether all are finished; a later subscription (of
    /// the screen shown later) replaces this one.
    /// </summary>
    public void SubscribeToLogoChanges(Action<OrganizationId, bool> logoChanged) =>
        loadManager.SubscribeToAllDownloadStatusChanges((organization, _) => logoChanged(organization, !loadManager.IsDownloading()));
}
