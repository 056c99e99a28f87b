/*
 * Builds the user's organisations from the environments the shared base supplies. Each
 * organisation appears once, with the name of its first environment and a stored logo. The list is
 * kept so Search works on the last result. GetOnlyEnvironment lets a choice skip the environment
 * list when there is nothing to pick.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Env;
using ElbeRix.Flow.Client.Presenter.Impl.MyData;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.Org;
using ElbeRix.Flow.Client.Presenter.Shared.Branding;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Org;

public interface IOrganizationViewQuerist
{
    /// <summary>
    /// The user's organisations, each with its stored logo.
    /// </summary>
    Task<OrganizationCollection> GetOrganizations();

    /// <summary>
    /// Those of the organisations last got whose name holds the text.
    /// </summary>
    OrganizationCollection Search(string text);

    /// <summary>
    /// The organisation's environment when it has only one, which is then opened without a choice.
    /// </summary>
    Task<IMaybe<EnvironmentId>> GetOnlyEnvironment(OrganizationId organization);

    Task<bool> LeavesUnsyncedWork(EnvironmentId? next = null);
}

public interface IOrganizationViewMutator
{
    Task Open(EnvironmentId environment);
}

public class OrganizationViewBridge(
    ICustomerEnvironmentsProvider customerEnvironmentsProvider,
    ILoginStateMemory loginStateMemory,
    SessionStateSwitcher sessionStateSwitcher,
    ILogoReader logoReader,
    ITokenStateProvider tokenStateProvider,
    SyncWorkItemHelper syncWorkItemHelper)
    : EnvironmentChoiceBridge(customerEnvironmentsProvider, loginStateMemory, sessionStateSwitcher, tokenStateProvider, syncWorkItemHelper),
        IOrganizationViewQuerist, IOrganizationViewMutator
{
    private IReadOnlyList<Organization> _organizations = [];

    public async Task<OrganizationCollection> GetOrganizations()
    {
        // GroupBy keeps the order in which organisations first appear among the environments.
        _organizations = (await GetEnvironments())
            .GroupBy(environment => environment.Organization)
            .Select(organization => new Organization(organization.Key, organization.First().OrganizationName, logoReader.GetLogo(organization.Key)))
            .ToList();
        return new OrganizationCollection(_organizations, IsSearchable(_organizations));
    }

    /// <summary>
    /// Searchable is judged on all organisations, not on the matches, so the search stays on while
    /// a text narrows the list, e.g. three organisations filtered down to one.
    /// </summary>
    public OrganizationCollection Search(string text) =>
        new(Search(_organizations, organization => organization.Name, text), IsSearchable(_organizations));

    /// <summary>
    /// The list pattern matches exactly one environment. None, or two and more, give no value, and
    /// the presenter then shows the environment selector.
    /// </summary>
    public async Task<IMaybe<EnvironmentId>> GetOnlyEnvironment(OrganizationId organization) =>
        (await GetEnvironments()).Where(environment => environment.Organization == organization).ToList() is [var only]
            ? only.Environment.ToSome()
            : Actually.No<EnvironmentId>();
}
