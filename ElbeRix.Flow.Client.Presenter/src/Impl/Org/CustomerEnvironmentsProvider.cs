using Client.Core;
using Client.Core.Login;
using ElbeRix.Flow.Client.Presenter.Env;

namespace ElbeRix.Flow.Client.Presenter.Impl.Org;

/// <summary>
/// The organisations and environments of the signed-in user, as the server lists them for the
/// token (Client.Core's /users/v2 call).
/// </summary>
public class CustomerEnvironmentsProvider(ICustomerEnvironmentService customerEnvironmentService) : ICustomerEnvironmentsProvider
{
    public ValueTask<IReadOnlyCollection<CustomerEnvironment>> GetEnvironments(TokenState tokenState, CancellationToken cancellationToken) =>
        customerEnvironmentService.GetEnvironments(tokenState.Installation, tokenState.AccessToken, cancellationToken);
}
