/*
 * Holds the environments of the last sign-in in memory, empty at the start; each Remember replaces
 * the collection and does not merge with it.
 */
using Client.Core;
using ElbeRix.Flow.Client.Presenter.Login;

namespace ElbeRix.Flow.Client.Presenter.Impl.Login;

public class LoginStateMemory : ILoginStateMemory
{
    private IReadOnlyCollection<CustomerEnvironment> _environments = [];

    public void Remember(IReadOnlyCollection<CustomerEnvironment> environments) => _environments = environments;

    public IReadOnlyCollection<CustomerEnvironment> GetEnvironments() => _environments;
}
