/*
 * Raises OnPreloadApplicationsChanged with this as sender, skipping the call when nobody
 * subscribed.
 */
namespace Client.Core;

public class PreloadApplicationEventHandler : IPreloadApplicationChangedEventHandler
{
    public event EventHandler? OnPreloadApplicationsChanged;

    public void PublishPreloadApplicationsChanged()
    {
        OnPreloadApplicationsChanged?.Invoke(this, EventArgs.Empty);
    }
}
