using Client.Core;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Env;
using ElbeRix.Flow.Client.Presenter.Impl.MyData;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Org;

/// <summary>
/// What the organisation and environment bridges share: the user's environments (those the sign-in
/// found, else asked of the server with the session's tokens, as after a restart), opening one, and
/// whether that or a log-out leaves sync work of the open environment behind.
/// </summary>
public abstract class EnvironmentChoiceBridge(
    ICustomerEnvironmentsProvider customerEnvironmentsProvider,
    ILoginStateMemory loginStateMemory,
    SessionStateSwitcher sessionStateSwitcher,
    ITokenStateProvider tokenStateProvider,
    SyncWorkItemHelper syncWorkItemHelper)
{
    protected async Task<IReadOnlyCollection<CustomerEnvironment>> GetEnvironments()
    {
        if (loginStateMemory.GetEnvironments().Count == 0)
        {
            var tokenState = tokenStateProvider.GetTokenState().Otherwise(() => throw new InvalidOperationException("There is no session."));
            loginStateMemory.Remember(await customerEnvironmentsProvider.GetEnvironments(tokenState, CancellationToken.None));
        }
        return loginStateMemory.GetEnvironments();
    }

    public Task<bool> LeavesUnsyncedWork(EnvironmentId? next = null) => syncWorkItemHelper.LeavesUnsyncedWork(next);

    public async Task Open(EnvironmentId environment) =>
        await sessionStateSwitcher.SwitchTo((await GetEnvironments()).First(customerEnvironment => customerEnvironment.Environment == environment));

    /// <summary>
    /// The items whose name holds the text (any case); all of them for a blank text.
    /// </summary>
    protected static IReadOnlyList<T> Search<T>(IReadOnlyList<T> items, Func<T, string> name, string text) =>
        string.IsNullOrWhiteSpace(text) ? items : items.Where(item => name(item).Contains(text.Trim(), StringComparison.OrdinalIgnoreCase)).ToList();

    /// <summary>
    /// A list is searchable when there is more than one to choose from.
    /// </summary>
    protected static bool IsSearchable<T>(IReadOnlyCollection<T> items) => items.Count > 1;
}
