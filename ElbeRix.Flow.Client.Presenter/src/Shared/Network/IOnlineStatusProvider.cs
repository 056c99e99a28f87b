namespace ElbeRix.Flow.Client.Presenter.Shared.Network;

/// <summary>
/// Whether the device is online.
/// </summary>
public interface IOnlineStatusProvider;
