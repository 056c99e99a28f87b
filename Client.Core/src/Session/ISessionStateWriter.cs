/*
 * Updates parts of the session state and can clear it entirely. These parts are the token state,
 * the authentication token states keyed by configuration id, and a nullable edge URL.
 */
using Client.Core.Authentication;
using Client.Core.Login;
using Client.Glossary;

namespace Client.Core.Session;

public interface ISessionStateWriter
{
    Task PutTokenState(TokenState tokenState);
    Task PutAuthenticationTokenState(AuthenticationConfigurationId configurationId, AuthenticationTokenState state);
    Task RemoveAuthenticationTokenState(AuthenticationConfigurationId configurationId);
    Task PutEdgeUrl(EdgeUrl? edgeUrl);
    Task Clear();
}
