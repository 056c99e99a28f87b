using ElbeRix.Flow.Client.Presenter.Shared.Network;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Network;

/// <summary>
/// Opens a sign-in's page in the host's browser and is itself where the page's answer comes back,
/// so a host that is called back (e.g. through its redirect address) reaches the sign-in that is
/// waiting: the answer goes to that sign-in, once.
/// </summary>
public class AuthenticationBrowserInvokerHandler(IAuthBrowserOpener authBrowserOpener) : IAuthenticationInvoker, IAuthenticationCallbackHandler, IAuthBrowserOpener
{
    private IAuthenticationCallbackHandler? _waiting;

    public ValueTask OpenBrowser(string url, bool privateSession, IAuthenticationCallbackHandler handler)
    {
        Interlocked.Exchange(ref _waiting, handler)?.Cancel(Actually.No<string>());
        return authBrowserOpener.OpenBrowser(url, privateSession, this);
    }

    public void HandleAuthenticationResult(string response) => Interlocked.Exchange(ref _waiting, null)?.HandleAuthenticationResult(response);

    public void Cancel(IMaybe<string> error) => Interlocked.Exchange(ref _waiting, null)?.Cancel(error);
}
