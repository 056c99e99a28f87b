/*
 * Reads, writes and clears stored client state; reading may find none.
 */
using ElbeRix.Framework.Util;

namespace Client.Core;

public interface IClientStateStorage
{
    Task<IMaybe<ClientState>> Read();
    Task Write(ClientState state);
    Task Clear();
}
