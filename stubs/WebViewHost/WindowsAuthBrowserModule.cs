// Stands in for 003's WindowsAuthBrowserModule and its AuthenticationWebView, a WebView2 window (Windows only) in which the
// user signs in and whose navigation to the callback address (nccloud://) is caught: here the sign-in page opens in a new
// tab of the user's browser, and the sign-in calls back at the window's own address (WebViewForm.CallbackPath), which
// hands that address to the handler.
using Client.Web.Component.Shared.Misc;
using ElbeRix.Flow.Client.Presenter.Shared.Network;
using ElbeRix.Framework.Util;

namespace Client.Web.Forms;

public class WindowsAuthBrowserModule(System.Windows.Forms.Form mainForm) : IAuthenticationRedirectCallbackResolver, IAuthBrowserOpener
{
    private readonly WebViewForm _window = (WebViewForm)mainForm;

    public string GetOpenIdCallback()
    {
        return _window.CallbackAddress;
    }

    public async ValueTask OpenBrowser(string url, bool privateSession, IAuthenticationCallbackHandler handler)
    {
        try
        {
            handler.HandleAuthenticationResult(await _window.SignIn(url));
        }
        catch (Exception e)
        {
            handler.Cancel($"Authentication error: {e.Message}".ToSome());
        }
    }
}
