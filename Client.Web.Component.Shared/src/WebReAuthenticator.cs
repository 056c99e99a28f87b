/*
 * Re-runs OIDC authentication by passing the login handler's Authenticate call to
 * AuthenticatorDialogViewer.Show. That dialog viewer decides how and when the login runs, and
 * returns its result or failure.
 */
using ElbeRix.Flow.Client.Presenter.Login.Oidc;
using ElbeRix.Flow.Client.Presenter.Shared.Network;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared;

public class WebReAuthenticator(IOidcLoginHandler loginHandler, AuthenticatorDialogViewer authenticatorDialogViewer) : IReAuthenticator
{
    public Task<IEither<OidcLoginResult, OidcLoginFailure>> Authenticate(OidcConfiguration config)
    {
        return authenticatorDialogViewer.Show(() => loginHandler.Authenticate(config));
    }
}
