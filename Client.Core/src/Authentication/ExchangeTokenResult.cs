/*
 * Holds an access token and a refresh token, each with its own expiry time.
 */
namespace Client.Core.Authentication
{
    public readonly record struct ExchangeTokenResult(
        string AccessToken,
        DateTimeOffset AccessTokenExpiresAt,
        string RefreshToken,
        DateTimeOffset RefreshTokenExpiresAt);
}
