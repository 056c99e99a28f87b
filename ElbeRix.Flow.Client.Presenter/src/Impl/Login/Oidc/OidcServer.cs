using Client.Core;
using Client.Core.Network.Endpoints;
using ElbeRix.Flow.Client.Presenter.Login.Oidc;

namespace ElbeRix.Flow.Client.Presenter.Impl.Login.Oidc;

/// <summary>
/// The sign-in service of an installation: its authority is the installation's platform address
/// followed by /identity (so CLIENT_SERVER_BASE_ADDRESS moves it with the other addresses).
/// </summary>
public record OidcServer(string Authority, string ClientId, string Scope, string RedirectUri)
{
    public const string ClientIdOfDesktop = "desktop";
    public const string Scopes = "openid profile email offline_access";
    public const string CallbackUri = "nccloud://openid";

    public static OidcServer Create(Installation installation) =>
        new(InstallationAddressResolver.PlatformBaseAddress(installation) + "/identity", ClientIdOfDesktop, Scopes, CallbackUri);

    public OidcConfiguration ToConfiguration() => new(Authority, ClientId, Scope, RedirectUri);
}

/// <summary>
/// The configuration a sign-in runs with, taken from the server of the installation at the time
/// it is asked for.
/// </summary>
public class OidcConfigurationProvider(Func<OidcServer> server)
{
    public OidcConfiguration Get() => server().ToConfiguration();
}
