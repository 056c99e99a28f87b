/*
 * Reads persisted session state as a maybe, and checks whether any exists.
 */
using ElbeRix.Framework.Util;

namespace Client.Core.Session;

public interface IPersistentSessionStateReader
{
    ValueTask<IMaybe<SessionState>> Read();
    ValueTask<bool> Exists();
}
