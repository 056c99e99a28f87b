/*
 * Answers which preload references an app version uses, alone or with configuration names or
 * resource configurations, streams the apps using a reference, and lists all configurations by
 * reference; a single configuration lookup may find none. Reload refreshes what it answers from.
 */
using Client.Glossary;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Framework.Util;

namespace Client.Core;

public interface IPreloadConfigurationService
{
    ValueTask<IEnumerable<PreloadReference>> GetPreloadReferencesOfApp(AppVersionReference reference);
    ValueTask<IReadOnlyDictionary<PreloadReference, string>> GetPreloadReferencesWithConfigurationNameOfApp(AppVersionReference reference);
    ValueTask Reload();
    IAsyncEnumerable<AppVersionReference> GetAppsByPreloadReference(PreloadReference preloadReference);
    ValueTask<IReadOnlyDictionary<PreloadReference, PreloadResourceConfiguration>> GetPreloadResourceConfigurationsByReferenceOfApp(AppVersionReference reference);
    ValueTask<IEnumerable<(PreloadReference, PreloadResourceConfiguration)>> GetPreloadConfigurationsByReference();
    ValueTask<IMaybe<PreloadResourceConfiguration>> GetPreloadResourceConfiguration(AppVersionReference appReference, PreloadReference preloadReference);
}
