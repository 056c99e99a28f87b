using Client.Core;
using Client.Core.Login;

namespace ElbeRix.Flow.Client.Presenter.Env;

/// <summary>
/// The organisations and environments the signed-in user may use.
/// </summary>
public interface ICustomerEnvironmentsProvider
{
    ValueTask<IReadOnlyCollection<CustomerEnvironment>> GetEnvironments(TokenState tokenState, CancellationToken cancellationToken);
}
