/*
 * Narrows the user's environments from the shared base to one organisation, sorts them by their
 * Order and turns them into Environment items. It keeps the result so Search can filter it without
 * asking again. Open and LeavesUnsyncedWork come straight from the base class.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Env;
using ElbeRix.Flow.Client.Presenter.Impl.MyData;
using ElbeRix.Flow.Client.Presenter.Login;
using Environment = ElbeRix.Flow.Client.Presenter.Env.Environment;

namespace ElbeRix.Flow.Client.Presenter.Impl.Org;

public interface IEnvironmentViewQuerist
{
    /// <summary>
    /// The environments of the organisation in their order; none when the user has no environment of it.
    /// </summary>
    Task<EnvironmentCollection> GetEnvironments();

    /// <summary>
    /// Those of the environments last got whose name holds the text.
    /// </summary>
    EnvironmentCollection Search(string text);

    Task<bool> LeavesUnsyncedWork(EnvironmentId? next = null);
}

public interface IEnvironmentViewMutator
{
    Task Open(EnvironmentId environment);
}

public class EnvironmentViewBridge(
    OrganizationId organizationId,
    ICustomerEnvironmentsProvider customerEnvironmentsProvider,
    ILoginStateMemory loginStateMemory,
    SessionStateSwitcher sessionStateSwitcher,
    ITokenStateProvider tokenStateProvider,
    SyncWorkItemHelper syncWorkItemHelper)
    : EnvironmentChoiceBridge(customerEnvironmentsProvider, loginStateMemory, sessionStateSwitcher, tokenStateProvider, syncWorkItemHelper),
        IEnvironmentViewQuerist, IEnvironmentViewMutator
{
    /// <summary>
    /// Empty until GetEnvironments runs, so a Search before that yields no environments.
    /// </summary>
    private EnvironmentCollection _environments = new([], false, false);

    /// <summary>
    /// Implemented explicitly because the base's protected GetEnvironments has the same name and no
    /// parameters; inside, the plain call reaches the base one.
    /// </summary>
    async Task<EnvironmentCollection> IEnvironmentViewQuerist.GetEnvironments()
    {
        var all = await GetEnvironments();
        var environments = all.Where(environment => environment.Organization == organizationId)
            .OrderBy(environment => environment.Order)
            .Select(environment => new Environment(environment.Environment, environment.EnvironmentName, environment.EnvironmentType))
            .ToList();
        // The last flag counts organisations over all environments, not just this one's: two
        // environments in organisations A and B give true, both in A give false.
        return _environments = new EnvironmentCollection(environments, IsSearchable(environments),
            all.Select(environment => environment.Organization).Distinct().Count() > 1);
    }

    public EnvironmentCollection Search(string text) =>
        _environments with { Environments = Search(_environments.Environments, environment => environment.Name, text) };
}
