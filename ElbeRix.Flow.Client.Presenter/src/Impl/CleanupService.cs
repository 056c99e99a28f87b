using Client.Core;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Framework.Storage;

namespace ElbeRix.Flow.Client.Presenter.Impl;

/// <summary>
/// The clean-up 011 makes over the environment's key and the root storage and gives the composition's
/// reset of its cached services and presenters as what runs after a clean-up. The session switcher runs it
/// whenever the session changes. It removes no stored data (a log-out keeps the environment's stored data,
/// and the settings screen clears the scripts' local storage itself), so a clean-up runs just that callback.
/// </summary>
public sealed class CleanupService : ICleanupService
{
    private Action _afterClean = () => { };

    public CleanupService(IEnvironmentKeyProvider environmentKeyProvider, IPersistentStorage persistentStorage) { }

    public void SetAfterCleanCallback(Action callback) => _afterClean = callback;

    public void Clean() => _afterClean();
}
