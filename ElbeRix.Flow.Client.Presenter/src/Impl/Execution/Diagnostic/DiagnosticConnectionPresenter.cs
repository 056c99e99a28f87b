/*
 * Runs each start the designer's side asks for. OnInitialize first registers this presenter with
 * the optional connection handler, then asks the bridge for the session named by the opening link
 * and starts it. Later starts from the handler all go through _onStart, under the same load mask
 * and error dispatcher as initialization. Every start turns the diagnostic setting on and then
 * switches on the start kind to move the view. The handler hears SessionStarted only after the
 * inbox and app paths.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.Impl.Launch;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Diagnostic;

/// <summary>
/// Starts what the designer asks for: the session the client was opened with (fetched from the server), and,
/// while the designer is connected, the apps it starts and the break points it sets. A start turns the diagnostic
/// panel on and takes the session's break points; it leads to an inbox, to the script dialog (start parameters or
/// a component), or into the app. A failure shows its message.
/// </summary>
public class DiagnosticConnectionPresenter : IDiagnosticConnectionPresenter, IDiagnosticConnectionStarter, IDiagnosticBreakpointReceiver
{
    private readonly EnrolledView<IDiagnosticConnectionView> _view;
    private readonly IMaybe<IDiagnosticConnectionHandler> _diagnosticConnectionHandler;
    private readonly ApplicationLauncher _launcher;
    private readonly IDiagnosticConnectionBridge _bridge;
    private readonly IBreakpointService _breakpointService;
    private readonly ISettingsStore _settingsStore;
    private readonly ISettingsKeyCollection _settingsKeyCollection;
    /// <summary>
    /// Takes a deferred lookup rather than a start, so the bridge call itself runs inside the
    /// action and its failures reach the error dispatcher.
    /// </summary>
    private readonly PresenterAction<Func<Task<DiagnosticStart>>> _onStart;

    public DiagnosticConnectionPresenter(
        IMaybe<IDiagnosticConnectionHandler> diagnosticConnectionHandler,
        ApplicationLauncher launcher,
        IDiagnosticConnectionBridge bridge,
        IExecutionStarterState executionStarterState,
        ITranslatedStringsResolver translatedStringsResolver,
        IDialogViewer dialogViewer,
        IUIThreadRunner uiThreadRunner,
        IBreakpointService breakpointService,
        ISettingsStore settingsStore,
        ISettingsKeyCollection settingsKeyCollection,
        PresenterActionFactory presenterActionFactory)
    {
        _view = new EnrolledView<IDiagnosticConnectionView>(uiThreadRunner);
        _diagnosticConnectionHandler = diagnosticConnectionHandler;
        _launcher = launcher;
        _bridge = bridge;
        _breakpointService = breakpointService;
        _settingsStore = settingsStore;
        _settingsKeyCollection = settingsKeyCollection;
        var failures = new FailureMessageFactory(translatedStringsResolver);
        // The same mask is passed to both actions, so the view shows busy for initialization and
        // for every later start alike.
        var loadMask = _view.LoadMask((view, busy) => view.UpdateBusyness(busy));
        var errorDispatcher = new ErrorDispatcher(new ErrorMessageConsequenceHandler(dialogViewer),
            new LoggedOutConsequenceHandler(dialogViewer, presenterActionFactory.Create(() => Task.CompletedTask)));

        OnInitialize = presenterActionFactory.Create(loadMask, errorDispatcher, async () =>
        {
            diagnosticConnectionHandler.IfSome(handler =>
            {
                // The handler is wired before the session is fetched, so it can already call
                // StartAppOrInbox or ReceiveNewBreakpoints while the fetch is pending.
                handler.SetStarter(this);
                handler.SetBreakpointReceiver(this);
                handler.RequestStartingParameters();
            });
            // Without a diagnostic link, TakeSession gives none and initialization ends here. A
            // thrown failure goes through Worded to the action's error dispatcher.
            var session = await failures.Worded(bridge.TakeSession);
            if (session.TryGetValue(out var taken))
                await Start(taken.Start, taken.Breakpoints);
        });
        _onStart = presenterActionFactory.Create<Func<Task<DiagnosticStart>>>(loadMask, errorDispatcher,
            async find => await Start(await failures.Worded(find), null));
    }

    public PresenterAction OnInitialize { get; }

    public Unenroller Enrol(IDiagnosticConnectionView view) => _view.Enrol(view, _ => { });

    /// <summary>
    /// The bridge reloads the packages, refuses an organization other than the signed-in one, and
    /// chooses between an inbox and the app.
    /// </summary>
    public void StartAppOrInbox(OrganizationId organizationId, AppId appId, AppVersion appVersion) =>
        _onStart.Start(() => _bridge.FindStart(organizationId, appId, appVersion));

    /// <summary>
    /// No bridge call here: the Script start is built straight from the arguments, so the view goes
    /// directly to the script dialog.
    /// </summary>
    public void StartAppWithParameters(OrganizationId organizationId, AppId appId, AppVersion appVersion,
        ApplicationPackageId applicationPackageId, Dictionary<AppId, AppVersion> componentVersions) =>
        _onStart.Start(() => Task.FromResult<DiagnosticStart>(
            new DiagnosticStart.Script(new DiagnosticStartInfo(appId, appVersion, applicationPackageId, componentVersions))));

    /// <summary>
    /// Replaces the set and pushes it at once to every job in memory through the service.
    /// </summary>
    public void ReceiveNewBreakpoints(List<Guid> breakpoints) => _breakpointService.SetBreakpoints(breakpoints);

    /// <summary>
    /// Break points given (a session's) replace the ones set; the designer's own come through
    /// <see cref="ReceiveNewBreakpoints"/>.
    /// </summary>
    private async Task Start(DiagnosticStart start, List<Guid>? breakpoints)
    {
        // Written before any transition, so the panel factory of the next execution screen finds
        // diagnostics on, even if the launch then gives nothing.
        _settingsStore.PutBool(_settingsKeyCollection.DiagnosticEnabled, true);
        // Setting them here covers the inbox and script paths, whose jobs get them later when the
        // execution screen calls ApplyTo.
        if (breakpoints is not null)
            _breakpointService.SetBreakpoints(breakpoints);
        switch (start)
        {
            case DiagnosticStart.Inbox inbox:
                await _view.Show(view => view.TransitionToInboxView(new InboxTransition(inbox.Reference, InboxTransitionContext.DiagnosticMode)));
                break;
            case DiagnosticStart.Script script:
                await _view.Show(view => view.TransitionToScriptView(script.StartInfo));
                return;
            case DiagnosticStart.App app:
                // A launch that gives nothing ends the start with no transition and no
                // SessionStarted.
                if (!(await _launcher.Start(app.AppId)).TryGetValue(out var launch))
                    return;
                // The app's job runs now, so the break points set reach it.
                if (breakpoints is not null)
                    _breakpointService.SetBreakpoints(breakpoints);
                // The default arm is a no-op view action, so an unknown launch kind still falls
                // through to SessionStarted.
                await _view.Show(launch switch
                {
                    AppLaunch.NavApp navApp => view => view.TransitionToNavAppExecutionView(navApp.StartParameters.AppVersionReference,
                        navApp.StartParameters.ApplicationPackageId),
                    AppLaunch.Execution execution => view => view.TransitionToExecutionView(execution.StartInfo.ExecutionId),
                    _ => _ => { },
                });
                break;
        }
        // Reached only from the inbox and app paths; the script path has already returned.
        _diagnosticConnectionHandler.IfSome(handler => handler.SessionStarted());
    }
}
