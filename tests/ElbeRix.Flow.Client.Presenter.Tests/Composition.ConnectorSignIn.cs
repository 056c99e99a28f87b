/*
 * Builds the connector sign-in once per Composition, on first use. It pairs an
 * InteractiveAuthenticationService, whose credentials are written to and read from the session
 * state, with an AuthenticationTokenStateResolver over the same pending-state manager and store.
 * Toasts shown by the sign-in handler are recorded by title in Toasts.
 */
using Client.Core.Authentication;
using Client.Core.Network.Endpoints;
using Client.Core.Tests;
using ElbeRix.Flow.Client.Presenter.Impl.Login;
using ElbeRix.Flow.Client.Presenter.Impl.Login.Oidc;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.Network;

namespace ElbeRix.Flow.Client.Presenter.Tests;

public sealed partial class Composition
{
    /// <summary>
    /// Null until ConnectorSignIn is first read; ??= then keeps the pair, so every caller shares
    /// one service, store and resolver for the Composition's life.
    /// </summary>
    private (IInteractiveAuthenticationService, IAuthenticationTokenStateResolver)? _connectorSignIn;

    public List<string> Toasts { get; } = [];

    /// <summary>
    /// Client.Core's interactive authentication as 011 builds it: a connector's sign-in through
    /// <see cref="InteractiveAuthenticationHandler"/> over the test dialog viewer, the credentials kept in the session.
    /// </summary>
    public (IInteractiveAuthenticationService Service, IAuthenticationTokenStateResolver TokenStates) ConnectorSignIn => _connectorSignIn ??= CreateConnectorSignIn();

    private (IInteractiveAuthenticationService, IAuthenticationTokenStateResolver) CreateConnectorSignIn()
    {
        var stored = new DefaultInteractiveAuthenticationContainer(ApplicationState.GetSessionStateWriter, ApplicationState.GetSessionStateReader);
        var pending = new AuthenticationStateManager();
        // Only the title is kept. The lock keeps toasts raised concurrently from corrupting the
        // list.
        var toasts = Fake.Of<IToastViewer>(("ShowToastMessage", (Action<string, string?, bool, bool>)((title, _, _, _) => { lock (Toasts) Toasts.Add(title); })));
        var service = new InteractiveAuthenticationService(stored, stored, new DefaultLoginHintProvider(ApplicationState.GetSessionStateReader),
            new InteractiveAuthenticationHandler(Dialogs, toasts, Resolver, Fake.Of<IAuthBrowserOpener>(), OidcServer.CallbackUri), new DefaultClientInteractiveEncryptionService(), pending,
            new TokenExchangeService(Channel, new EnvironmentRequests()));
        // The resolver shares pending and stored with the service, so token states follow what the
        // service's sign-ins record.
        return (service, new AuthenticationTokenStateResolver(pending, stored, service, TimeProvider.System));
    }
}
