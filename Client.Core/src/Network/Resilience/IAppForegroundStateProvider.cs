/*
 * Reports whether the app is in the foreground, and raises an event with each new value.
 */
namespace Client.Core.Network.Resilience;

public interface IAppForegroundStateProvider
{
    bool IsForeground { get; }
    event EventHandler<bool>? ForegroundChanged;
}
