/*
 * Starts processing preload resources for one app and reference, or for many app, package and
 * reference triples, cancellably.
 */
using Client.Glossary;

namespace Client.Core;

public interface IPreloadProcesser
{
    Task StartProcessingPreloadResourcesForApps(IEnumerable<(App App, ApplicationPackageId AppPackageId, PreloadReference PreloadReference)> preloadReferencesWithAppId, CancellationToken cancellationToken);
    Task StartProcessingPreloadResource(App app, ApplicationPackageId packageId, PreloadReference preloadReference, CancellationToken cancellationToken);
}
