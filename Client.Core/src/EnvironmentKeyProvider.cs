/*
 * Builds the key for the current organization, environment, installation and user, taking session
 * state from the argument or else from the session reader. The user id is cached per identity
 * token under a lock, so repeated calls with the same token skip extracting it again.
 */
using Client.Core.Login;
using Client.Core.Session;
using Client.Glossary;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;

namespace Client.Core;

public class EnvironmentKeyProvider : IEnvironmentKeyProvider
{
    private readonly Func<IMaybe<ISessionStateReader>> _getSessionStateReader;
    private readonly Lock _userIdCacheLock = new();
    private IdentityToken? _cachedIdentityToken;
    private Guid _cachedUserId = Guid.Empty;
    
    public EnvironmentKeyProvider(Func<IMaybe<ISessionStateReader>> getSessionStateReader)
    {
        _getSessionStateReader = getSessionStateReader;
    }
    public UniqueEnvironmentKey GetCurrentEnvironmentKey(SessionState? state = null)
    {
        // When no state is passed, a missing reader or missing state throws
        // ProgrammerSanityException.
        var sessionState = state ?? _getSessionStateReader().Bind(x => x.GetState()).Otherwise(() => throw new ProgrammerSanityException("Failed to resolve session state"));
        return new UniqueEnvironmentKey(
            sessionState.CustomerEnvironment.Organization,
            sessionState.CustomerEnvironment.Environment,
            sessionState.TokenState.Installation,
            GetUserId(sessionState.TokenState));
    }

    private Guid GetUserId(TokenState tokenState)
    {
        using (_userIdCacheLock.EnterScope())
        {
            if (_cachedIdentityToken == tokenState.IdentityToken)
            {
                return _cachedUserId;
            }

            _cachedIdentityToken = tokenState.IdentityToken;
            // When the token yields no user id, Guid.Empty is cached and returned for that token.
            _cachedUserId = tokenState.GetIdOfUser().Select(x => x.Value).Otherwise(() => Guid.Empty);
            return _cachedUserId;
        }
    }
}
