using Client.Core;
using Client.Core.Login;
using Client.Core.Session;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Env;
using ElbeRix.Flow.Client.Presenter.Impl.MyData;
using ElbeRix.Flow.Client.Presenter.Services;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Profile;

/// <summary>
/// The signed-in user as the session's identity token names them.
/// </summary>
public record ProfileUser(string Initials, string Name, string Email);

/// <summary>
/// The session's user and environment, and what the user may switch to.
/// </summary>
public class ProfileViewBridge(
    IApplicationStateReader applicationStateReader,
    ICustomerEnvironmentsProvider customerEnvironmentsProvider,
    SyncWorkItemHelper syncWorkItemHelper)
{
    public ProfileUser GetUser()
    {
        var tokenState = GetSession().TokenState;
        var name = tokenState.GetNameOfUser().Otherwise(string.Empty);
        var email = tokenState.GetEmailOfUser().Otherwise(string.Empty);
        var initials = string.Concat((name.Length > 0 ? name : email).Split(' ', StringSplitOptions.RemoveEmptyEntries).Take(2).Select(word => char.ToUpperInvariant(word[0])));
        return new ProfileUser(initials, name, email);
    }

    public OrganizationId GetOrganization() => GetSession().CustomerEnvironment.Organization;

    /// <summary>
    /// Whether the user has several organisations, and several environments in the open one.
    /// </summary>
    public async Task<(bool SeveralOrganizations, bool SeveralEnvironments)> GetChoices()
    {
        var session = GetSession();
        var environments = await customerEnvironmentsProvider.GetEnvironments(session.TokenState, CancellationToken.None);
        return (environments.Select(environment => environment.Organization).Distinct().Count() > 1,
            environments.Count(environment => environment.Organization == session.CustomerEnvironment.Organization) > 1);
    }

    public Task<bool> LeavesUnsyncedWork() => syncWorkItemHelper.LeavesUnsyncedWork();

    private SessionState GetSession() => applicationStateReader.GetSessionStateReader().Bind(reader => reader.GetState())
        .Otherwise(() => throw new InvalidOperationException("There is no session."));
}
