using Client.Glossary;

namespace ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;

/// <summary>
/// Starts what the designer asks a diagnostic session to run.
/// </summary>
public interface IDiagnosticConnectionStarter
{
    void StartAppOrInbox(OrganizationId organizationId, AppId appId, AppVersion appVersion);
    void StartAppWithParameters(OrganizationId organizationId, AppId appId, AppVersion appVersion,
        ApplicationPackageId applicationPackageId, Dictionary<AppId, AppVersion> componentVersions);
}

/// <summary>
/// Takes the break points the designer sets.
/// </summary>
public interface IDiagnosticBreakpointReceiver
{
    void ReceiveNewBreakpoints(List<Guid> breakpoints);
}

/// <summary>
/// Hears when the designer stops the diagnostic session.
/// </summary>
public interface IDiagnosticConnectionStopListener
{
    void SessionStopped();
}
