using Client.Core.Login;
using Client.Glossary;
using ElbeRix.Framework;

namespace Client.Core.Authentication;

/// <summary>
/// Credentials entered for basic sign-in, later combined and encoded for storage.
/// </summary>
public record struct InteractiveBaseAuthResult(string Username, string Password);

/// <summary>
/// Values a client OAuth sign-in returns for the backend exchange.
/// </summary>
public readonly record struct InteractiveOAuthResult(string Code, string Verifier, string RedirectUri);

/// <summary>
/// Swaps an OAuth code, or a refresh token, for connector tokens through the server.
/// </summary>
public interface ITokenExchangeService
{
    Task<Result<ExchangeTokenResult, string>> ExchangeTokenAsync(AuthenticationConfigurationId configurationId, InteractiveOAuthResult result, CancellationToken cancellationToken);
    Task<Result<ExchangeTokenResult, string>> RefreshTokenAsync(AuthenticationConfigurationId configurationId, RefreshToken refreshToken, CancellationToken cancellationToken);
}
