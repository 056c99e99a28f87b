/*
 * Puts or removes the token state kept for an authentication configuration id.
 */
using Client.Glossary;

namespace Client.Core.Authentication;

public interface IInteractiveAuthenticationWriter
{
    ValueTask RemoveAuthenticationTokenState(AuthenticationConfigurationId configurationId);
    ValueTask PutAuthenticationTokenState(AuthenticationConfigurationId configurationId, AuthenticationTokenState tokenState);
}
