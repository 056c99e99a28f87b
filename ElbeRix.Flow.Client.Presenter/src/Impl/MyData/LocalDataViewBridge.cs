using Client.Core;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Home.Applications.LocalData;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Client.Presenter.Services;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.MyData;

public interface ILocalDataViewQuerist
{
    /// <summary>
    /// The apps of the environment that preload data, each with how far its data is.
    /// </summary>
    Task<List<AppWithLocalData>> GetApps();

    /// <summary>
    /// The apps that preload the resource, as they are now.
    /// </summary>
    Task<List<AppWithLocalData>> GetAppsOf(PreloadReference reference);
}

public interface ILocalDataViewMutator
{
    /// <summary>
    /// Downloads the data of every app that preloads.
    /// </summary>
    Task DownloadAll();
}

/// <summary>
/// The apps with local data, over the environment's client state and Client.Core's preload service.
/// </summary>
public class LocalDataViewBridge(
    IApplicationStateReader applicationStateReader,
    IPreloadConfigurationService preloadConfigurationService,
    IPreloadService preloadService) : ILocalDataViewQuerist, ILocalDataViewMutator
{
    public async Task<List<AppWithLocalData>> GetApps()
    {
        var apps = new List<AppWithLocalData>();
        foreach (var (app, _) in PreloadApps())
            apps.Add(await ToAppWithLocalData(app));
        return apps;
    }

    public async Task<List<AppWithLocalData>> GetAppsOf(PreloadReference reference)
    {
        var references = await preloadConfigurationService.GetAppsByPreloadReference(reference).ToListAsync();
        var apps = new List<AppWithLocalData>();
        foreach (var (app, _) in PreloadApps().Where(found => references.Contains(new AppVersionReference(found.App.AppId, found.App.VersionId))))
            apps.Add(await ToAppWithLocalData(app));
        return apps;
    }

    public Task DownloadAll() => preloadService.ProcessPreloadResourcesForApps(
        PreloadApps().Select(found => new AppVersionPackageReference(found.App.AppId, found.App.VersionId, found.PackageId)));

    private IReadOnlyList<(App App, ApplicationPackageId PackageId)> PreloadApps() => applicationStateReader.GetClientContainer()
        .Bind(container => container.TryGetState())
        .Match(state => state.FindPreloadApps(), () => []);

    private async Task<AppWithLocalData> ToAppWithLocalData(App app) =>
        new(app.AppId, app.Title, app.Icon, app.Color, await StatusOf(new AppVersionReference(app.AppId, app.VersionId)));

    /// <summary>
    /// An app's status as its row shows it: downloading first, then failed (corrupted), not yet downloaded or expired
    /// (a download required); else ready.
    /// </summary>
    private async Task<DownloadStatus> StatusOf(AppVersionReference app)
    {
        if (await preloadService.IsProcessingPreloadResourcesForApp(app))
            return DownloadStatus.Downloading;
        if (await preloadService.HasAnyPreloadResourceFailedForApp(app))
            return DownloadStatus.Corrupted;
        if (!await preloadService.HasProcessedAllResources(app))
            return DownloadStatus.RequiresDownload;
        return await preloadService.IsAnyPreloadResourceExpiredForApp(app) ? DownloadStatus.RequiresDownload : DownloadStatus.Ready;
    }
}
