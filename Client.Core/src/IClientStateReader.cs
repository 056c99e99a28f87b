/*
 * GetState returns the client state; TryGetState yields it, possibly absent.
 */
using ElbeRix.Framework.Util;

namespace Client.Core;

public interface IClientStateReader
{
    ClientState GetState();
    IMaybe<ClientState> TryGetState();
}
