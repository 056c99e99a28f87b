/*
 * Tracks preload processing per app and reference: starting returns a bool, completing records an
 * optional error, and queries report processing and failures; RemoveStaleFailures takes the
 * references to keep.
 */
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core;

public interface IPreloadProcessStatusManager
{
    event EventHandler<PreloadProcessChangedEventArgs> OnPreloadProcessChanged;
    bool StartProcess(App app, PreloadReference reference);
    void CompleteProcess(App app, PreloadReference reference, IMaybe<Exception> error);
    bool IsProcessingForReference(PreloadReference reference);
    IMaybe<Exception> TryGetFailureOfReference(PreloadReference reference);
    void RemoveStaleFailures(HashSet<PreloadReference> keepReferences);
    bool IsProcessingAny();
    bool HasAnyFailures();
}
