/*
 * Provides a fixed signed-in session and unsigned JWT builders shared by tests. The ids are
 * created once per test run, so every session from Create carries the same user, organization and
 * environment.
 */
using System.Text;
using System.Text.Json;
using Client.Core.Login;
using Client.Core.Session;
using Client.Glossary;

namespace Client.Core.Tests;

/// <summary>
/// A signed-in session whose identity token names a user, and unsigned JWTs for token tests.
/// </summary>
internal static class TestSessions
{
    public static readonly UserId User = new(Guid.NewGuid());
    public static readonly OrganizationId Organization = new(Guid.NewGuid());
    public static readonly EnvironmentId Environment = new(Guid.NewGuid());

    public static SessionState Create() => new(
        new TokenState(Installation.Live, new AccessToken("user-token"), new RefreshToken(""),
            new IdentityToken(Jwt(new() { ["flowaccountid"] = User.Value.ToString() })), DateTimeOffset.MaxValue),
        new CustomerEnvironment(Organization, "Org", Environment, "Env", "Prod"),
        null);

    /// <summary>
    /// The header and claims segments are followed by an empty signature segment, matching the
    /// "none" algorithm.
    /// </summary>
    public static string Jwt(Dictionary<string, object> claims) =>
        $"{Encode(new Dictionary<string, object> { ["alg"] = "none", ["typ"] = "JWT" })}.{Encode(claims)}.";

    /// <summary>
    /// Produces base64url without padding: trailing '=' is removed and '+' and '/' become '-' and
    /// '_', as JWT segments use.
    /// </summary>
    private static string Encode(Dictionary<string, object> value) =>
        Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(value))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
}
