using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Shared.Network;

/// <summary>
/// Opens the sign-in page of the identity provider.
/// </summary>
public interface IAuthenticationInvoker : IAuthBrowserOpener;

/// <summary>
/// Takes the identity provider's answer when the sign-in page calls the client back.
/// </summary>
public interface IAuthenticationCallbackHandler
{
    void HandleAuthenticationResult(string response);
    void Cancel(IMaybe<string> error);
}

/// <summary>
/// Opens the browser in which the user signs in.
/// </summary>
public interface IAuthBrowserOpener
{
    /// <summary>
    /// Shows the page at the url and tells the handler how the sign-in ended: the address the
    /// page called back with, or a cancellation.
    /// </summary>
    ValueTask OpenBrowser(string url, bool privateSession, IAuthenticationCallbackHandler handler);
}
