using ElbeRix.Flow.Client.Presenter.Login.Oidc;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;

namespace ElbeRix.Flow.Client.Presenter.Impl.Login.Oidc;

/// <summary>
/// Makes the OpenID Connect client of a sign-in; the construction is handed in so a host may make
/// its own client.
/// </summary>
public class OidcClientFactory(Func<OidcClientOptions, OidcClient> create)
{
    public OidcClient Create(OidcConfiguration configuration, IBrowser browser) =>
        create(OptionsTransformer.ToOptions(configuration, browser));
}

public static class OptionsTransformer
{
    /// <summary>
    /// The client options of a configuration: authorization code with PKCE, no user-info call, and
    /// plain http only for an authority on this machine.
    /// </summary>
    public static OidcClientOptions ToOptions(OidcConfiguration configuration, IBrowser browser)
    {
        var options = new OidcClientOptions
        {
            Authority = configuration.Authority,
            ClientId = configuration.ClientId,
            Scope = configuration.Scope,
            RedirectUri = configuration.RedirectUri,
            Browser = browser,
            LoadProfile = false,
        };
        options.Policy.Discovery.AllowHttpOnLoopback = true;
        return options;
    }
}
