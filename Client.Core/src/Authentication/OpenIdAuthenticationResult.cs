/*
 * Tokens from an OpenID sign-in or refresh, with their expiry.
 */
using Client.Core.Login;

namespace Client.Core.Authentication;

public record OpenIdAuthenticationResult(
    AccessToken AccessToken,
    IdentityToken IdentityToken,
    RefreshToken RefreshToken,
    DateTimeOffset Expiration);
