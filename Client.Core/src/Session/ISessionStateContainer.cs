/*
 * Holds the session state: stores token state, per-configuration authentication token state and
 * the edge URL, removes or clears them, and returns the current state, if any.
 */
using Client.Core.Authentication;
using Client.Core.Login;
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core.Session;

public interface ISessionStateContainer
{
    Task PutTokenState(TokenState tokenState);
    Task PutAuthenticationTokenState(AuthenticationConfigurationId configurationId, AuthenticationTokenState state);
    Task PutEdgeUrl(EdgeUrl? edgeUrl);
    Task RemoveAuthenticationTokenState(AuthenticationConfigurationId configurationId);
    Task Clear();
    IMaybe<SessionState> GetState();
}
