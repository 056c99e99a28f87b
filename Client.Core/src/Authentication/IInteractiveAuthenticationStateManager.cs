/*
 * Holds pending sign-in tasks by configuration id: one is fetched or added from the given
 * operation, and TryGetPendingAuthentication's out task is non-null whenever it returns true.
 */
using System.Diagnostics.CodeAnalysis;
using Client.Glossary;

namespace Client.Core.Authentication;

public interface IInteractiveAuthenticationStateManager
{
    Task<InteractiveAuthenticationResponse> GetOrAddPendingAuthentication(AuthenticationConfigurationId configurationId, Func<Task<InteractiveAuthenticationResponse>> operation);
    bool TryGetPendingAuthentication(AuthenticationConfigurationId configurationId, [NotNullWhen(true)] out Task<InteractiveAuthenticationResponse>? pending);
}
