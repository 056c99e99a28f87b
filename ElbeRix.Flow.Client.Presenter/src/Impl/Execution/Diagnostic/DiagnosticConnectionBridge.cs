using Client.Core;
using Client.Core.Applications;
using Client.Core.Diagnostic;
using Client.Core.Failures;
using Client.Core.Session;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Link;
using ElbeRix.Flow.Client.Presenter.Env;
using ElbeRix.Flow.Client.Presenter.Services;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Diagnostic;

/// <summary>
/// How a diagnostic start goes on: to an inbox, to the script dialog (an app with start parameters or a
/// component), or straight into the app.
/// </summary>
public abstract record DiagnosticStart
{
    public sealed record Inbox(AppVersionReference Reference) : DiagnosticStart;

    public sealed record Script(DiagnosticStartInfo StartInfo) : DiagnosticStart;

    public sealed record App(AppId AppId) : DiagnosticStart;
}

/// <summary>
/// A designer's diagnostic session: what it starts and the break points it set.
/// </summary>
public record DiagnosticSession(DiagnosticStart Start, List<Guid> Breakpoints);

public interface IDiagnosticConnectionBridge
{
    /// <summary>
    /// The session that the link the client was opened with names, fetched from the server; none without such a link.
    /// </summary>
    Task<IMaybe<DiagnosticSession>> TakeSession();

    /// <summary>
    /// How the app at the version that the designer asks to start is started.
    /// </summary>
    Task<DiagnosticStart> FindStart(OrganizationId organizationId, AppId appId, AppVersion appVersion);
}

/// <summary>
/// Client.Core's side of the designer's diagnostic sessions: fetches a session (Client.Core's fetcher), checks it
/// belongs to the signed-in organisation and reloads the packages so its app version is known.
/// </summary>
public class DiagnosticConnectionBridge(
    ISessionStateReader sessionStateReader,
    IApplicationStateReader applicationStateReader,
    ICustomerEnvironmentsProvider customerEnvironmentsProvider,
    IReloadService reloadService,
    ITranslatedStringsResolver translatedStringsResolver,
    IDiagnosticSessionDataFetcher diagnosticSessionDataFetcher,
    ILinkProvider linkProvider) : IDiagnosticConnectionBridge
{
    public async Task<IMaybe<DiagnosticSession>> TakeSession()
    {
        if (!linkProvider.TakeLink().TryGetValue(out var link) || link is not IDiagnosticSessionLink sessionLink)
            return Actually.No<DiagnosticSession>();
        var fetched = await diagnosticSessionDataFetcher.Fetch(sessionLink.SessionId);
        if (!fetched.TryGetSuccessOrFailure(out var session, out var failure))
            throw new OperationFailedException(failure);
        await Reload(session.OrganizationId);
        DiagnosticStart start = session.IsInbox ? new DiagnosticStart.Inbox(new AppVersionReference(session.Id, session.VersionId))
            : session.HasStartParameters || session.IsComponent
                ? new DiagnosticStart.Script(new DiagnosticStartInfo(session.Id, session.VersionId, session.PackageId, session.AssetVersions))
                : new DiagnosticStart.App(session.Id);
        return new DiagnosticSession(start, [.. session.Breakpoints.Select(breakpoint => breakpoint.StepId.Value)]).ToSome();
    }

    public async Task<DiagnosticStart> FindStart(OrganizationId organizationId, AppId appId, AppVersion appVersion)
    {
        var reference = new AppVersionReference(appId, appVersion);
        return (await Reload(organizationId)).GetState().FindAppWithVersion(reference).Match(
            found => found.app.IsInbox ? new DiagnosticStart.Inbox(reference) : (DiagnosticStart)new DiagnosticStart.App(appId),
            () => new DiagnosticStart.App(appId));
    }

    /// <summary>
    /// The open environment's client state with the packages reloaded; a start for another organisation is refused.
    /// </summary>
    private async Task<IClientStateContainer> Reload(OrganizationId organizationId)
    {
        if (!sessionStateReader.GetState().SelectOrFalse(state => state.CustomerEnvironment.Organization == organizationId))
            throw new FailureMessageException(translatedStringsResolver.Resolve<IDiagnosticModeStrings>().AppIsInADifferentOrganizationText);
        var clientState = applicationStateReader.GetClientContainer().Otherwise(() => throw new InvalidOperationException("No environment is open."));
        await reloadService.ReloadPackages(clientState, CancellationToken.None);
        return clientState;
    }
}
