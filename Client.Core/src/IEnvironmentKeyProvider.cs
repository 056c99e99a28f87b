/*
 * Gives the current environment key, optionally from a given session state.
 */
using Client.Core.Session;

namespace Client.Core;

public interface IEnvironmentKeyProvider
{
    UniqueEnvironmentKey GetCurrentEnvironmentKey(SessionState? state = null);
}
