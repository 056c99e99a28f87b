/*
 * Returns the current session state synchronously as a maybe.
 */
using ElbeRix.Framework.Util;

namespace Client.Core.Session;

public interface ISessionStateReader
{
    IMaybe<SessionState> GetState();
}
