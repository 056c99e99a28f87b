/*
 * Wraps each token string in its own record struct type and groups the tokens with an installation
 * and expiry date into one state record.
 */
namespace Client.Core.Login;

public record struct RefreshToken(string Value);
public record struct IdentityToken(string Value);

public record TokenState(
    Installation Installation,
    AccessToken AccessToken,
    RefreshToken RefreshToken,
    IdentityToken IdentityToken,
    DateTimeOffset ExpirationDate
);

public record struct AccessToken(string Value);
