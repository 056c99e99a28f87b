/*
 * Gives the token state for an authentication configuration id, or none, cancellably.
 */
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core.Authentication;

public interface IAuthenticationTokenStateResolver
{
    ValueTask<IMaybe<AuthenticationTokenState>> GetAuthTokenState(AuthenticationConfigurationId configurationId, CancellationToken cancellationToken);
}
