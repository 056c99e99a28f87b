/*
 * Runs, refreshes and drops connector sign-ins per authentication configuration: authenticate
 * takes the server's contract, refresh can use the refresh token, and invalidate takes a flag for
 * prompting an error.
 */
using Client.Core.Contract;
using Client.Glossary;

namespace Client.Core.Authentication;

public interface IInteractiveAuthenticationService
{
    bool SupportsInteractiveAuthentication { get; }
    Task<InteractiveAuthenticationResponse> AuthenticateAsync(AuthenticationConfigurationId configurationId, InteractiveAuthenticationContractBaseDto contract, CancellationToken cancellationToken);
    Task<InteractiveAuthenticationResponse> RefreshAuthenticationAsync(AuthenticationConfigurationId configurationId, bool useRefreshToken, CancellationToken cancellationToken);
    ValueTask InvalidateAuthenticationAsync(AuthenticationConfigurationId configurationId, bool promptError);
}
