/*
 * Bundles the access, identity and refresh tokens with the access expiry, the optional refresh
 * expiry and the contract, as stored per configuration in session state.
 */
using Client.Glossary;
using Client.Core.Contract;
using Client.Core.Login;
using Client.Core.Session;

namespace Client.Core.Authentication
{
    public record AuthenticationTokenState(
        AccessToken AccessToken,
        IdentityToken IdentityToken,
        RefreshToken RefreshToken,
        DateTimeOffset Expiration,
        DateTimeOffset? RefreshExpiration,
        InteractiveAuthenticationContractBaseDto Contract);
}
