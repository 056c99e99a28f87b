/*
 * Reads the token state held for an authentication configuration id.
 */
using Client.Glossary;

namespace Client.Core.Authentication;

public interface IInteractiveAuthenticationReader
{
    ValueTask<AuthenticationTokenState> GetTokenState(AuthenticationConfigurationId configurationId);
}
