/*
 * Reads, writes and clears session state through one asynchronous interface.
 */
using ElbeRix.Framework.Util;

namespace Client.Core.Session;

public interface ISessionStateStorage
{
    ValueTask<IMaybe<SessionState>> Read();
    ValueTask Write(SessionState sessionState);
    ValueTask Clear();
}
