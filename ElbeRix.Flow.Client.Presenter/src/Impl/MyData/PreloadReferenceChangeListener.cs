using Client.Core;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Shared;

namespace ElbeRix.Flow.Client.Presenter.Impl.MyData;

/// <summary>
/// Tells its subscribers of each preloaded resource whose download started or ended.
/// </summary>
public sealed class PreloadReferenceChangeListener
{
    private readonly Receiver<PreloadReference> _changed = new();

    public PreloadReferenceChangeListener(IPreloadService preloadService) =>
        preloadService.OnPreloadReferenceChanged += (_, change) => _changed.Publish(change.reference);

    public void Subscribe(Action<PreloadReference> changed) => _changed.Subscribe(changed);
}
