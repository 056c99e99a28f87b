/*
 * Turns internet status changes into a yes/no online event for presenters.
 */
using Client.Core.Network;
using ElbeRix.Flow.Client.Presenter.Shared.Network;

namespace ElbeRix.Flow.Client.Presenter.Impl.Shared.Network;

/// <summary>
/// Online while Client.Core's internet status is online (stable or not).
/// </summary>
public class OnlineStatusProvider : IOnlineStatusProvider
{
    private readonly IInternetStatusProvider _internetStatusProvider;

    public OnlineStatusProvider(IInternetStatusProvider internetStatusProvider)
    {
        _internetStatusProvider = internetStatusProvider;
        // Raised on every StatusChanged, even one that leaves the online state as it was. Any
        // status other than Disconnected reports true.
        _internetStatusProvider.StatusChanged += (_, status) => OnlineChanged?.Invoke(this, status != NetworkStatus.Disconnected);
    }

    public event EventHandler<bool>? OnlineChanged;
}
