using Client.Core.Login;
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
