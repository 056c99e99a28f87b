/*
 * Resolves the current token state for an authentication configuration. It first waits for any
 * pending interactive authentication and throws if that failed, then reads the stored state. A
 * missing state yields None, an unexpired one is returned as is, and an expired one triggers a
 * refresh followed by a fresh read.
 */
using Client.Core.Session;
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core.Authentication
{
    public class AuthenticationTokenStateResolver(
        IInteractiveAuthenticationStateManager interactiveAuthenticationStateManager,
        IInteractiveAuthenticationReader interactiveAuthenticationReader,
        IInteractiveAuthenticationService interactiveAuthenticationService,
        TimeProvider timeProvider) : IAuthenticationTokenStateResolver
    {
        private readonly IInteractiveAuthenticationStateManager _interactiveAuthenticationStateManager = interactiveAuthenticationStateManager;
        private readonly IInteractiveAuthenticationReader _interactiveAuthenticationReader = interactiveAuthenticationReader;
        private readonly IInteractiveAuthenticationService _interactiveAuthenticationService = interactiveAuthenticationService;
        private readonly TimeProvider _timeProvider = timeProvider;

        public async ValueTask<IMaybe<AuthenticationTokenState>> GetAuthTokenState(AuthenticationConfigurationId configurationId, CancellationToken cancellationToken)
        {
            // If an authentication is in progress for this configuration, its outcome is awaited
            // before reading. A failure aborts the lookup with the reported message, or with a
            // generic one when the message is blank.
            if (_interactiveAuthenticationStateManager.TryGetPendingAuthentication(configurationId, out var pendingAuthentication))
            {
                var result = await pendingAuthentication;
                if (!result.IsSuccess(out var errorMessage))
                {
                    throw new InvalidOperationException(string.IsNullOrWhiteSpace(errorMessage)
                        ? "An unknown error occurred when trying to authenticate with the connector."
                        : errorMessage);
                }
            }

            return await TryGetCachedTokenState(configurationId, cancellationToken);
        }

        private async ValueTask<IMaybe<AuthenticationTokenState>> TryGetCachedTokenState(AuthenticationConfigurationId configurationId, CancellationToken cancellationToken)
        {
            var tokenState = await _interactiveAuthenticationReader.GetTokenState(configurationId);

            if (tokenState is null)
            {
                return new None<AuthenticationTokenState>();
            }

            // Expiry is compared with the local current time; for example, a state expiring at
            // 10:05 and read at 10:00 is returned without a refresh.
            if (tokenState.Expiration > _timeProvider.GetLocalNow())
            {
                return tokenState.ToSome();
            }

            // An expired state is refreshed through the service, and a failed refresh throws with
            // its error message.
            var refreshResult = await _interactiveAuthenticationService.RefreshAuthenticationAsync(configurationId, true, cancellationToken);

            if (!refreshResult.IsSuccess(out var errorMessage))
            {
                throw new InvalidOperationException(errorMessage);
            }

            // The state is read again through recursion, so the result reflects whatever the
            // refresh stored. A state that is still expired triggers another refresh.
            return await TryGetCachedTokenState(configurationId, cancellationToken);
        }
    }
}
