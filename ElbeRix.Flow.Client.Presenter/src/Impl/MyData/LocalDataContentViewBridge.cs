/*
 * Reads and downloads the preloaded resources of one app. The app is looked up in the
 * environment's client state on every call. When the client container, its state or the app is
 * absent, the queries answer empty and DownloadAll does nothing. Each row is built from the
 * resource's configuration name, expiration time, stored preload state, failure and processing
 * flag. Its status is picked from these in a fixed order.
 */
using System.Collections.Immutable;
using Client.Core;
using Client.Core.Storage;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Client.Presenter.Services;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.MyData;

public interface ILocalDataContentViewQuerist
{
    /// <summary>
    /// The app's title and the resources it preloads, each with how far it is.
    /// </summary>
    Task<(string AppTitle, ImmutableList<LocalDataResource> Resources)> GetResources();

    /// <summary>
    /// The resource as it is now, if the app preloads it.
    /// </summary>
    Task<IMaybe<LocalDataResource>> GetResource(PreloadReference reference);
}

public interface ILocalDataContentViewMutator
{
    Task Download(PreloadReference reference);

    /// <summary>
    /// Downloads every resource the app preloads.
    /// </summary>
    Task DownloadAll();
}

/// <summary>
/// The preloaded resources of one app, over the environment's client state, the stored preload
/// state and Client.Core's preload service.
/// </summary>
public class LocalDataContentViewBridge(
    AppId appId,
    IPreloadConfigurationService preloadConfigurationService,
    IApplicationStateReader applicationStateReader,
    IPreloadStateStorage preloadStateStorage,
    IPreloadService preloadService) : ILocalDataContentViewQuerist, ILocalDataContentViewMutator
{
    public async Task<(string AppTitle, ImmutableList<LocalDataResource> Resources)> GetResources()
    {
        if (!FindApp().TryGetValue(out var found))
            return (string.Empty, ImmutableList<LocalDataResource>.Empty);
        // Resources are read for the app version that the client state holds now.
        var reference = new AppVersionReference(appId, found.app.VersionId);
        var resources = ImmutableList.CreateBuilder<LocalDataResource>();
        // The resources are converted one after another, each awaited before the next.
        foreach (var (preloadReference, name) in await preloadConfigurationService.GetPreloadReferencesWithConfigurationNameOfApp(reference))
            resources.Add(await ToResource(reference, preloadReference, name));
        return (found.app.Title, resources.ToImmutable());
    }

    public async Task<IMaybe<LocalDataResource>> GetResource(PreloadReference preloadReference)
    {
        // A reference belonging to another app is refused before any state is read.
        if (preloadReference.AppId != appId || !FindApp().TryGetValue(out var found))
            return Actually.No<LocalDataResource>();
        var reference = new AppVersionReference(appId, found.app.VersionId);
        var names = await preloadConfigurationService.GetPreloadReferencesWithConfigurationNameOfApp(reference);
        return names.TryGetValue(preloadReference, out var name)
            ? (await ToResource(reference, preloadReference, name)).ToSome()
            : Actually.No<LocalDataResource>();
    }

    /// <summary>
    /// The reference is passed on as given; it is not checked against this app.
    /// </summary>
    public Task Download(PreloadReference reference) => preloadService.ProcessPreloadResource(reference);

    /// <summary>
    /// The download covers the app version and package found in the client state at the moment of
    /// the call.
    /// </summary>
    public Task DownloadAll() => FindApp().Match(
        found => preloadService.ProcessPreloadResourcesForApps([new AppVersionPackageReference(appId, found.app.VersionId, found.package.Id)]),
        () => Task.CompletedTask);

    private IMaybe<(AppPackage package, App app)> FindApp() => applicationStateReader.GetClientContainer()
        .Bind(container => container.TryGetState())
        .Bind(state => state.FindApp(appId));

    /// <summary>
    /// Downloading first, then failed, never downloaded, expired; else the data is there.
    /// </summary>
    private async Task<LocalDataResource> ToResource(AppVersionReference app, PreloadReference reference, string name)
    {
        // A resource without an expiration time gets null.
        var expiresAt = (await preloadService.GetExpirationTime(app, reference)).Match(time => (DateTimeOffset?)time, () => null);
        // Downloaded means the stored state collection has an entry for the reference; an
        // unreadable collection counts as not downloaded.
        var downloaded = (await preloadStateStorage.ReadStateCollection()).Match(states => states.PreloadStates.ContainsKey(reference), () => false);
        var failure = preloadService.GetPreloadResourceFailure(reference);
        // Example: a resource that is being processed and also has a failure shows Downloading. A
        // stored, unfailed, idle resource shows Expired only if the expiry check runs and says so.
        // That check is awaited only when every earlier case is false.
        var status = preloadService.IsProcessingPreloadResource(reference) ? DownloadStatus.Downloading
            : failure.IsSome() ? DownloadStatus.DataFailure
            : !downloaded ? DownloadStatus.Required
            : await preloadService.IsPreloadResourceExpired(app, reference) ? DownloadStatus.Expired
            : DownloadStatus.Available;
        // The row's failure text is the message of the failing exception, if there is one.
        return new LocalDataResource(reference, name, status, expiresAt, failure.Select(exception => exception.Message));
    }
}
