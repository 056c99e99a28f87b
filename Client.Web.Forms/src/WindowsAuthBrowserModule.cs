/*
 * Adapts an AuthenticationWebView window, opened over the main form at 1024 by 768, to the two
 * authentication interfaces. It supplies the OpenID redirect address and runs the login page, then
 * turns the IdentityModel browser result into one call on the callback handler. Startup resolves
 * both interfaces to one instance.
 */
using System.Threading.Tasks;
using System.Windows.Forms;
using Client.Web.Component.Shared.Misc;
using IdentityModel.OidcClient.Browser;
using ElbeRix.Flow.Client.Presenter.Impl.Network;
using ElbeRix.Flow.Client.Presenter.Shared.Network;
using ElbeRix.Framework.Util;

namespace Client.Web.Forms;

public class WindowsAuthBrowserModule : IAuthenticationRedirectCallbackResolver, IAuthBrowserOpener
{
    private readonly AuthenticationWebView _browser;

    public WindowsAuthBrowserModule(Form mainForm)
    {
        _browser = new AuthenticationWebView(mainForm, "Authenticating ...",1024, 768);
    }
    
    public string GetOpenIdCallback()
    {
        return "nccloud://openid";
    }

    public async ValueTask OpenBrowser(string url, bool privateSession, IAuthenticationCallbackHandler handler)
    {
        var result = await _browser.InvokeAsync(new BrowserOptions(url, "nccloud://"));
        // Success passes the raw response to the handler, and a user cancel cancels with no
        // message. An HTTP error cancels with the response text; any other result, such as a
        // timeout, cancels with "Error: ErrorDescription".
        switch (result.ResultType)
        {
            case BrowserResultType.UserCancel:
                handler.Cancel(Actually.No<string>());
                break;
            case BrowserResultType.Success:
                handler.HandleAuthenticationResult(result.Response);
                break;
            case BrowserResultType.HttpError:
                handler.Cancel($"Authentication error: {result.Response}".ToSome());
                break;
            default:
                handler.Cancel($"{result.Error}: {result.ErrorDescription}".ToSome());
                break;
        }
    }
}
