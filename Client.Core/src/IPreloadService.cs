/*
 * Reports preloading per app version, per reference or overall: whether it is processing, failed,
 * expired or ready, and expiry times. It starts processing for a set of apps or for one reference,
 * and two events signal a reference's preloading state and an app's completed processing.
 */
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core;

public interface IPreloadService
{
    /// <summary>
    /// The tuple carries the reference and whether it is preloading now.
    /// </summary>
    event EventHandler<(PreloadReference reference, bool isPreloading)>? OnPreloadReferenceChanged;
    event EventHandler<App>? OnPreloadAppProcessCompleted;
    ValueTask<bool> IsProcessingPreloadResourcesForApp(AppVersionReference reference);
    bool IsProcessingPreloadResource(PreloadReference preloadReference);
    IMaybe<Exception> GetPreloadResourceFailure(PreloadReference preloadReference);
    ValueTask<bool> HasAnyPreloadResourceFailedForApp(AppVersionReference reference);
    bool HasAnyPreloadResourcesFailed();
    bool IsProcessingAnyPreloadResources();
    ValueTask<bool> IsPreloadResourceExpired(AppVersionReference appVersionReference, PreloadReference preloadReference);
    ValueTask<bool> IsAnyPreloadResourceExpiredForApp(AppVersionReference reference);
    ValueTask<bool> HasAnyPreloadResourceExpired();
    ValueTask<IMaybe<DateTimeOffset>> GetExpirationTime(AppVersionReference appReference, PreloadReference preloadReference);
    /// <summary>
    /// Possibly absent, when no expiry time can be given.
    /// </summary>
    ValueTask<IMaybe<DateTimeOffset>> GetNextExpirationTime();
    ValueTask<bool> HasProcessedAllResources(AppVersionReference reference);
    Task ProcessPreloadResourcesForApps(IEnumerable<AppVersionPackageReference> appReferences);
    Task ProcessPreloadResource(PreloadReference preloadReference);
    ValueTask<bool> AreAllPreloadResourcesReadyForApp(AppVersionReference appVersionReference);
}
