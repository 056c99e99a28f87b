using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.DeepLink;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.BLE.Status;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ExternalApp;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.File;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Execution.Scanning;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.Bluetooth;
using ElbeRix.Flow.Client.Presenter.Shared.CameraScanner;
using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution;

/// <summary>
/// The execution screen: the app's name, colour and icon, the step it rests at (a user step with its
/// controls, or a failure, a stop or the end in its place), forward and back, pause (the state is
/// saved; a start resumes it), quit, reload, auto-forward, the pinned steps (added and removed as the execution passes
/// them or moves back over them; which one is open and how large, in the pinned step memory), the designer's break
/// points (given to the job as the screen takes it up), the diagnostic panel (offered when the diagnostic
/// setting is on, open at first, renewed at each step and after an input the step reloads for), and the views
/// the controls open through the receivers. Failures other than the workflow's own go to the dispatcher.
/// </summary>
public class ExecutionViewPresenter : IExecutionViewPresenter
{
    private readonly IExecutionViewQuerist _querist;
    private readonly IExecutionViewMutator _mutator;
    private readonly ITranslatedStringsResolver _strings;
    private readonly IPinnedStepMemory _pinnedStepMemory;
    private readonly ISettings _settings;
    private readonly IDialogViewer _dialogViewer;
    private readonly IExecutionRunState _executionRunState;
    private readonly ICameraScannerService _cameraScannerService;
    private readonly IMaybe<IPortalNavigationHandler> _portalNavigationHandler;
    private readonly IBackgroundTaskRunner _backgroundTaskRunner;
    private readonly IUIThreadRunner _uiThreadRunner;
    private readonly PresenterActionFactory _actions;
    private readonly EnrolledView<IExecutionView> _view;
    private readonly TransitionPresenter _transition;
    private readonly PresenterAction _onQuit;
    private readonly IMaybe<DiagnosticPanelFactory> _diagnosticPanelFactory;
    private ExecutionStep _step = new ExecutionStep.Ended();
    private IMaybe<UserStepPresenter> _userStep = Actually.No<UserStepPresenter>();
    private IMaybe<DiagnosticPanelViewPresenter> _diagnosticPanel = Actually.No<DiagnosticPanelViewPresenter>();

    /// <summary>
    /// The pinned steps the view was given; none before its initialisation, which gives it those of the time.
    /// </summary>
    private IReadOnlyList<PinnedStepId>? _pinnedSteps;

    public ExecutionViewPresenter(
        IExecutionViewQuerist querist,
        IExecutionViewMutator mutator,
        IErrorDispatcher errorDispatcher,
        IMaybe<DiagnosticPanelFactory> diagnosticPanelFactory,
        IUIThreadRunner uiThreadRunner,
        ITranslatedStringsResolver translatedStringsResolver,
        Receiver<GridInstanceId> gridShowAllReceiver,
        Receiver<GridInstanceId, GridRowId> gridOpenRowReceiver,
        Receiver<ListSelectionInstanceId> listSelectionOpenReceiver,
        Receiver<SignatureInstanceId> openSignatureReceiver,
        Receiver<CameraInstanceId> openCameraAnnotationReceiver,
        Receiver<Guid, FileExtensionType> openGalleryAnnotationReceiver,
        Receiver<ExecutionId> openSubworkflowReceiver,
        Receiver<Guid> openErrandListReceiver,
        IPinnedStepMemory pinnedStepMemory,
        ToastFeedbackService checkpointFeedbackService,
        SoundAndVibrationErrorFeedbackService errorFeedbackService,
        IExternalHandlingService externalHandlingService,
        IDeepLinkService deepLinkService,
        ISettings settings,
        IBluetoothConnectionService bluetoothConnectionService,
        IRequestReloadState requestReloadState,
        IDialogViewer dialogViewer,
        ControlPresenterModes controlPresenterModes,
        IExecutionRunState executionRunState,
        IMaybe<IDiagnosticConnectionHandler> diagnosticConnectionHandler,
        IBreakpointService breakpointService,
        IScannerIntention scannerIntention,
        ICameraScannerService cameraScannerService,
        IMaybe<IPortalNavigationHandler> portalNavigationHandler,
        IWedgeScannerListener wedgeScannerListener,
        PresenterActionFactory presenterActionFactory,
        IBackgroundTaskRunner backgroundTaskRunner)
    {
        _querist = querist;
        _mutator = mutator;
        _strings = translatedStringsResolver;
        _pinnedStepMemory = pinnedStepMemory;
        _settings = settings;
        _dialogViewer = dialogViewer;
        _executionRunState = executionRunState;
        _cameraScannerService = cameraScannerService;
        _portalNavigationHandler = portalNavigationHandler;
        _backgroundTaskRunner = backgroundTaskRunner;
        _uiThreadRunner = uiThreadRunner;
        _actions = presenterActionFactory;
        _diagnosticPanelFactory = diagnosticPanelFactory;
        _view = new EnrolledView<IExecutionView>(uiThreadRunner);
        _transition = new TransitionPresenter(uiThreadRunner, presenterActionFactory);
        var mask = _view.LoadMask((view, busy) => view.SetBusyness(busy));
        PresenterAction Masked(Func<Task> run) => presenterActionFactory.Create(mask, errorDispatcher, run);

        OnInitialize = Masked(async () =>
        {
            _mutator.ApplyBreakpoints(breakpointService);
            _step = await Moving(_mutator.Start);
            var step = Present(_step);
            _diagnosticPanel = CreateDiagnosticPanel();
            var pinnedSteps = _querist.GetPinnedSteps().ToList();
            _pinnedSteps = [.. pinnedSteps.Select(pinned => pinned.Id)];
            await _view.Show(view => view.Initialize(new NoBleStatusBar(), _transition, canToggleDiagnosticMode: _diagnosticPanel.IsSome(), step, pinnedSteps,
                _pinnedStepMemory.GetActivePinnedStep(), _querist.GetBannerColor(), _querist.GetAppIcon(), _querist.GetAppName(), CanGoBack(), _querist.CanPause(),
                canQuit: true, _querist.CanReload(), _cameraScannerService.IsCameraScannerAvailable(), _pinnedStepMemory, _settings.ShowWorkflowAnimations,
                _querist.IsSubWorkflow(), _querist.HasBleIntention(), _diagnosticPanel));
            await Arrived();
        });
        OnForward = Masked(() => Forward(breakOnNext: false));
        OnMoveNext = Masked(() => Forward(breakOnNext: true));
        OnGoBack = Masked(() => GoBack(overIrreversibleSteps: false));
        OnGoBackOverIrreversibleSteps = Masked(() => GoBack(overIrreversibleSteps: true));
        OnReload = Masked(async () =>
        {
            await _mutator.Reload();
            await Show(_querist.GetStep(), ExecutionMovement.None);
        });
        OnPause = Masked(async () =>
        {
            if (!_querist.CanPause())
                return;
            await _mutator.Pause();
            await Leave();
        });
        _onQuit = Masked(async () =>
        {
            await _mutator.Quit();
            await Leave();
        });
        OnAskToQuit = Masked(() =>
        {
            if (_step is ExecutionStep.Ended)
                return _onQuit.ExecuteAsync();
            var strings = _strings.Resolve<IExecutionStrings>();
            return _view.Show(_ => _dialogViewer.ShowQuestionDialog(strings.Exit, strings.QuitQuestion, true, strings.Exit,
                _strings.Resolve<IDialogStrings>().Cancel, _onQuit.Start, () => { }));
        });
        // Before the view's initialisation the job may still be at its beginning, which GetStep gives as the end: the
        // initialisation shows its step.
        OnStateCheck = Masked(() => _pinnedSteps is null ? Task.CompletedTask : Show(_step is ExecutionStep.Failed ? _step : _querist.GetStep(), ExecutionMovement.None));
        OnTogglePinnedStepSize = Masked(() =>
        {
            _pinnedStepMemory.TogglePinnedStepSize();
            return _view.Show(view => view.PinnedStepDisplayModeChanged(_pinnedStepMemory));
        });
        OnToggleDiagnosticMode = Masked(() =>
        {
            _diagnosticPanel = _diagnosticPanel.IsSome() ? Actually.No<DiagnosticPanelViewPresenter>() : CreateDiagnosticPanel();
            return _view.Show(view => view.UpdateDiagnosticPanelState(_diagnosticPanel));
        });
        OnDeviceBack = Masked(() => _querist.IsSubWorkflow() ? _view.Show(view => view.TransitionToPreviousView()) : CanGoBack() ? GoBack(overIrreversibleSteps: false) : Task.CompletedTask);
        OnClosedPinnedStep = Masked(() =>
        {
            _pinnedStepMemory.SetActivePinnedStep(Actually.No<PinnedStepId>());
            return Task.CompletedTask;
        });
        OnOpenedPinStep = presenterActionFactory.Create<PinnedStepId>(mask, errorDispatcher, id =>
        {
            _pinnedStepMemory.SetActivePinnedStep(id.ToSome());
            return Task.CompletedTask;
        });

        gridShowAllReceiver.Subscribe(id => _view.Show(view => view.TransitionToGridFullscreenView(id)));
        gridOpenRowReceiver.Subscribe((grid, row) => _view.Show(view => view.TransitionToGridRowView(grid, row)));
        listSelectionOpenReceiver.Subscribe(id => _view.Show(view => view.TransitionToListSelectionListView(id)));
        openSignatureReceiver.Subscribe(id => _view.Show(view => view.TransitionToSignatureView(id)));
        openCameraAnnotationReceiver.Subscribe(id => _view.Show(view => view.TransitionToAnnotationView(id)));
        openGalleryAnnotationReceiver.Subscribe((id, type) => _view.Show(view => view.TransitionToAnnotationView(id, type)));
        openSubworkflowReceiver.Subscribe(id => _view.Show(view => view.TransitionToExecutionView(id)));
        openErrandListReceiver.Subscribe(id => _view.Show(view => view.TransitionToErrandListView(id)));
    }

    public PresenterAction OnInitialize { get; }
    public PresenterAction OnAskToQuit { get; }
    public PresenterAction OnPause { get; }
    public PresenterAction OnGoBack { get; }
    public PresenterAction OnReload { get; }
    public PresenterAction OnStateCheck { get; }
    public PresenterAction OnTogglePinnedStepSize { get; }
    public PresenterAction OnToggleDiagnosticMode { get; }
    public PresenterAction OnDeviceBack { get; }
    public PresenterAction OnClosedPinnedStep { get; }
    public PresenterAction<PinnedStepId> OnOpenedPinStep { get; }

    /// <summary>
    /// The move on of the user step shown (its controls allowed it), and of a stop to the next step.
    /// </summary>
    private PresenterAction OnForward { get; }
    private PresenterAction OnMoveNext { get; }
    private PresenterAction OnGoBackOverIrreversibleSteps { get; }

    public Unenroller Enrol(IExecutionView view) => _view.Enrol(view, _ => { });

    private async Task Forward(bool breakOnNext)
    {
        await Show(await Moving(progress => _mutator.MoveForward(progress, breakOnNext)), ExecutionMovement.Forward);
        await Arrived();
    }

    /// <summary>
    /// From a failure back to the user step the execution still rests at; otherwise to the one before
    /// (from a failure, a stop or the end also over irreversible steps, as the view offers it then).
    /// </summary>
    private async Task GoBack(bool overIrreversibleSteps) =>
        await Show(_step is ExecutionStep.Failed ? _querist.GetStep() : await _mutator.MoveBack(overIrreversibleSteps), ExecutionMovement.Backward);

    private async Task<ExecutionStep> Moving(Func<Action<string>, Task<ExecutionStep>> move)
    {
        _transition.Begin();
        try
        {
            return await move(_transition.Progress);
        }
        finally
        {
            _transition.End();
        }
    }

    private async Task Show(ExecutionStep step, ExecutionMovement movement)
    {
        _step = step;
        var presented = Present(step);
        await _view.Show(view => view.UpdateStep(presented, CanGoBack(), _querist.CanPause(), canQuit: true, _querist.CanReload(),
            _cameraScannerService.IsCameraScannerAvailable(), _querist.HasBleIntention(), movement));
        await UpdatePinnedSteps();
        if (_diagnosticPanel.TryGetValue(out var panel))
            await panel.Refresh();
    }

    /// <summary>
    /// The steps pinned since are added to the view, those no longer pinned (moved back over) removed; an open one
    /// removed is no longer the open one. Before the view's initialisation nothing.
    /// </summary>
    private async Task UpdatePinnedSteps()
    {
        if (_pinnedSteps is not { } shown)
            return;
        var pinnedSteps = _querist.GetPinnedSteps();
        var removed = shown.Except(pinnedSteps.Select(pinned => pinned.Id)).ToList();
        var added = pinnedSteps.Where(pinned => !shown.Contains(pinned.Id)).ToList();
        _pinnedSteps = [.. pinnedSteps.Select(pinned => pinned.Id)];
        if (_pinnedStepMemory.GetActivePinnedStep().SelectOrFalse(removed.Contains))
            _pinnedStepMemory.SetActivePinnedStep(Actually.No<PinnedStepId>());
        if (removed.Count > 0)
            await _view.Show(view => view.RemovePinnedSteps(removed));
        if (added.Count > 0)
            await _view.Show(view => view.AddPinnedSteps(added));
    }

    private IMaybe<DiagnosticPanelViewPresenter> CreateDiagnosticPanel() => _diagnosticPanelFactory.Bind(factory => factory.Create());

    /// <summary>
    /// At the end the portal hears of the completion; a user step that moves on by itself is moved
    /// on after its time, if it is still shown then.
    /// </summary>
    private async Task Arrived()
    {
        if (_step is ExecutionStep.Ended && _portalNavigationHandler.TryGetValue(out var portal))
            await portal.OnExecutionCompletion(_executionRunState.RunMode);
        if (_step is ExecutionStep.User user && user.AutoForwardMs.TryGetValue(out var milliseconds) && _userStep.TryGetValue(out var shown))
        {
            _backgroundTaskRunner.FireAndForget(async () =>
            {
                await _mutator.WaitFor(milliseconds);
                if (_userStep.SelectOrFalse(current => ReferenceEquals(current, shown)))
                    await shown.Forward();
            });
        }
    }

    private Task Leave() => _querist.IsSubWorkflow()
        ? _view.Show(view => view.TransitionToPreviousView())
        : _view.Show(view => view.TransitionToHomeView(_querist.GetAppId().ToSome()));

    private bool CanGoBack() => _step is ExecutionStep.Failed ? _querist.GetStep() is ExecutionStep.User : _querist.CanGoBack();

    private IMaybe<Either<IUserStepPresenter, IDiagnosticStatePresenter>> Present(ExecutionStep step)
    {
        _userStep = Actually.No<UserStepPresenter>();
        switch (step)
        {
            case ExecutionStep.User user:
                var presenter = new UserStepPresenter(user.InstanceId, user.StepId, _querist.CreateUserStepControls, OnForward.ExecuteAsync,
                    async (item, before) => await Refreshed(await _mutator.ReloadOnInputChange(item, before)),
                    async value => await Refreshed(await _mutator.TakeScan(value)), _uiThreadRunner, _actions);
                _userStep = presenter.ToSome();
                return new Either<IUserStepPresenter, IDiagnosticStatePresenter>(presenter).ToSome();
            case ExecutionStep.Failed failed:
                return Event(new ErrorDiagnosticEvent(new DiagnosticError(failed.StepName, failed.Message)));
            case ExecutionStep.Halted halted:
                return Event(new BreakPointDiagnosticEvent(halted.StepName, halted.Type));
            default:
                return Event(new EndDiagnosticEvent());
        }
    }

    /// <summary>
    /// After an input that the step shown took (and reloaded for), the open diagnostic panel shows the variables afresh.
    /// </summary>
    private async Task<IMaybe<int>> Refreshed(IMaybe<int> changed)
    {
        if (changed.IsSome() && _diagnosticPanel.TryGetValue(out var panel))
            await panel.Refresh();
        return changed;
    }

    private IMaybe<Either<IUserStepPresenter, IDiagnosticStatePresenter>> Event(DiagnosticEvent diagnosticEvent) =>
        new Either<IUserStepPresenter, IDiagnosticStatePresenter>(new StepEventPresenter(diagnosticEvent, _querist.CanGoBackWithConsequences(), OnGoBackOverIrreversibleSteps.ExecuteAsync,
            OnForward.ExecuteAsync, OnMoveNext.ExecuteAsync, _uiThreadRunner, _actions)).ToSome();

    /// <summary>
    /// The Bluetooth status bar: no step of the engine uses a device, so it shows none.
    /// </summary>
    private sealed class NoBleStatusBar : IBleStatusBarPresenter;
}
