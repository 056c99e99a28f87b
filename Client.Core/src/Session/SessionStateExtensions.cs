/*
 * Derives a path key and environment-type checks from a session state. ToPath joins organization,
 * environment and user id with hyphens and adds a trailing hyphen. For example, organization "a",
 * environment "b" and user "c" give "a-b-c-". IsDev, IsTest and IsProd compare the environment
 * type ignoring case, so "PROD" counts as prod.
 */
using Client.Core.Login;
using ElbeRix.Framework.Util;

namespace Client.Core.Session;

public static class SessionStateExtensions
{
    public static string ToPath(this SessionState sessionState)
    {
        var builder = new System.Text.StringBuilder();
        builder.Append(sessionState.CustomerEnvironment.Organization.Value.ToString());
        builder.Append('-');
        builder.Append(sessionState.CustomerEnvironment.Environment.Value.ToString());
        builder.Append('-');
        // The user id comes from the token state and is passed through SelectOrEmpty, so a state
        // without one still yields a path.
        builder.Append(sessionState.TokenState.GetIdOfUser().SelectOrEmpty(c => c.Value.ToString()));
        builder.Append('-');
        return builder.ToString();
    }

    public static bool IsDev(this SessionState state)
        => IsEnvironment(state, "dev");

    public static bool IsTest(this SessionState state)
        => IsEnvironment(state, "test");

    public static bool IsProd(this SessionState state)
        => IsEnvironment(state, "prod");

    private static bool IsEnvironment(this SessionState sessionState, string envType)
        => sessionState.CustomerEnvironment.EnvironmentType.Equals(envType, StringComparison.OrdinalIgnoreCase);
}
