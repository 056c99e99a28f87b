using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;
using Client.Glossary;
using Client.ViewModels.Misc;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.BLE.Status;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Table;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.File;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;

namespace Client.ViewModels
{
    /// <summary>
    /// Screen model for one workflow execution. The presenter drives it through IExecutionView;
    /// user actions go back to the presenter, and navigation leaves as events that the hosting page
    /// handles.
    /// </summary>
    public class ExecutionViewModel : ViewPresenterModel<IExecutionView, IExecutionViewPresenter>, IExecutionView
    {
        private readonly ITextMeasurerProvider _textMeasurerProvider;
        private readonly IScreenWidthProvider _screenWidthProvider;
        private readonly GridCalculatedSizeState _gridSizer;
        private readonly IColumnSizeLookup _columnSizeLookup;
        private readonly Func<int> _getScreenWidth;
        private readonly IDiagnosticPanelStrings _diagnosticPanelStrings;
        private readonly IUserStepStrings _userStepStrings;
        /// <summary>
        /// Stays null until Initialize runs. Until then HalfScreen reads false and AddPinnedSteps
        /// never restores an active pinned step.
        /// </summary>
        private IPinnedStepMemory? _pinnedStepMemory;
        private EventHandler<CheckpointInformationEventArgs>? _displayCheckpoint;
        public IMaybe<TransitionViewModel> TransitionViewModel { get; private set; } = Actually.No<TransitionViewModel>();
        public IMaybe<UserStepViewModel> UserStepViewModel { get; private set; } = Actually.No<UserStepViewModel>();
        public IMaybe<DiagnosticViewModel> DiagnosticViewModel { get; private set; } = Actually.No<DiagnosticViewModel>();
        public IMaybe<PinnedStepViewModel> CurrentPinnedStep { get; private set; } = Actually.No<PinnedStepViewModel>();
        public IMaybe<DiagnosticPanelViewModel> DiagnosticPanelViewModel { get; private set; } = Actually.No<DiagnosticPanelViewModel>();
        public ObservableCollection<PinnedStepViewModel> PinnedSteps { get; } = new();
        /// <summary>
        /// Checkpoints shown while no DisplayCheckpoint handler is attached wait here in arrival
        /// order. The add accessor drains them into the first handler that subscribes.
        /// </summary>
        private readonly Queue<CheckpointInformationEventArgs> _pendingCheckpoints = new();

        public ExecutionViewModel(
            IExecutionViewPresenter presenter,
            ITextMeasurerProvider textMeasurerProvider,
            IScreenWidthProvider screenWidthProvider,
            ScannerWedgeListenerMode wedgeListenerMode,
            GridCalculatedSizeState gridSizer,
            IExecutionStrings executionStrings,
            IDiagnosticPanelStrings diagnosticPanelStrings,
            IUserStepStrings userStepStrings,
            IColumnSizeLookup columnSizeLookup)
            : base(presenter, Fun.Nop)
        {
            WedgeListenerMode = wedgeListenerMode;
            _textMeasurerProvider = textMeasurerProvider;
            _screenWidthProvider = screenWidthProvider;
            _gridSizer = gridSizer;
            _columnSizeLookup = columnSizeLookup;
            ExecutionStrings = executionStrings;
            _diagnosticPanelStrings = diagnosticPanelStrings;
            _userStepStrings = userStepStrings;
            _getScreenWidth = screenWidthProvider.ScreenWidth;
            // Enrol runs before OnInitialize starts, so this instance can receive the presenter's
            // Initialize and UpdateStep calls that the start may trigger.
            Enrol(this);
            presenter.OnInitialize.Start();
        }

        /// <summary>Workflow name.</summary>
        public string WorkflowName { get; private set; }
        /// <summary>Gets a value indicating how this instance is configured to listen for wedge input.</summary>
        public ScannerWedgeListenerMode WedgeListenerMode { get; }
        /// <summary>Gets the UI strings.</summary>
        public IExecutionStrings ExecutionStrings { get; }
        /// <summary>Transitions To Subworkflow.</summary>
        public event EventHandler<TransitionedToSubworkflowExecutionViewEventArgs>? TransitionedToSubworkflow;
        /// <summary>Transitions To Sub Task Dialog.</summary>
        public event EventHandler<TransitionedToErrandListViewEventArgs>? TransitionedToSubTaskDialog;
        /// <summary>Transitions To Home View.</summary>
        public event EventHandler<TransitionedToHomeViewEventArgs>? TransitionedToHomeView;
        /// <summary>Transitions To Content View.</summary>
        public event EventHandler<TransitionedToContentViewEventArgs>? TransitionedToContentView;
        /// <summary>Transitions To Inbox View.</summary>
        public event EventHandler<TransitionedToInboxViewEventArgs>? TransitionedToInboxView;
        /// <summary>Transitions To Previous View.</summary>
        public event EventHandler? TransitionedToPreviousView;
        /// <summary>Transitions To List Selection View.</summary>
        public event EventHandler<TransitionedToListSelectionViewEventArgs>? TransitionedToListSelectionView;
        /// <summary>Transitions To Grid Add Row Detail View.</summary>
        public event EventHandler<TransitionedToGridAddRowDetailViewEventArgs>? TransitionedToGridAddRowDetailView;
        /// <summary>Transitions To Signature View.</summary>
        public event EventHandler<TransitionedToSignatureViewEventArgs>? TransitionedToSignatureView;
        /// <summary>Transitions To Annotation View.</summary>
        public event EventHandler<IEither<TransitionedToCameraAnnotationViewEventArgs, TransitionedToGalleryFileAnnotationViewEventArgs>>? TransitionedToAnnotationView;
        /// <summary>Displays the checkpoint information event.</summary>
        public event EventHandler<CheckpointInformationEventArgs>? DisplayCheckpoint
        {
            add
            {
                // The handler is combined before the queue drains, so a checkpoint raised while it
                // is draining goes straight to the handler and is not queued again.
                _displayCheckpoint += value;
                // Deliver any checkpoints queued before the handler was attached. Without this, a checkpoint
                // could fire before the page had subscribed and the message would be silently lost.
                while (_pendingCheckpoints.Count > 0)
                {
                    // Only the handler being added receives the queued items. Handlers attached
                    // earlier never see them, and the queue is only ever non-empty while no
                    // handler is attached.
                    value?.Invoke(this, _pendingCheckpoints.Dequeue());
                }
            }
            // Removing the last handler sends later checkpoints back to the queue, where they wait
            // for the next subscriber.
            remove => _displayCheckpoint -= value;
        }

        /// <summary>Whether the execution can be quit presently.</summary>
        public bool CanQuit { get; private set; }
        /// <summary>Whether the execution can be paused presently.</summary>
        public bool CanPause { get; private set; }
        /// <summary>Whether the execution can be reloaded presently.</summary>
        public bool CanReload { get; private set; }
        /// <summary>Whether we can toggle diagnostic mode.</summary>
        public bool CanToggleDiagnosticMode { get; private set; }
        /// <summary>Gets a value indicating whether this instance can expand user step.</summary>
        public bool CanExpandUserStep { get; private set; }
        /// <summary>Whether going back is possible presently.</summary>
        public bool CanGoBack { get; private set; }
        /// <summary>Gets a value indicating whether [device back enabled].</summary>
        public bool DeviceBackEnabled { get; private set; }
        /// <summary>Gets the color of the banner.</summary>
        public ColorCode BannerColor { get; private set; }
        /// <summary>String Icon for App.</summary>
        public string AppIcon { get; private set; }

        /// <summary>
        /// Every call builds a new view model, so earlier instances go stale.
        /// OnUserStepContentChanged relies on reference identity to tell them apart.
        /// </summary>
        private UserStepViewModel CreateUserStepViewModel(IUserStepPresenter presenter) =>
            new(presenter, _getScreenWidth, _textMeasurerProvider, _gridSizer,
               _columnSizeLookup, _userStepStrings, OnUserStepContentChanged);

        private DiagnosticViewModel CreateDiagnosticViewModel(IDiagnosticStatePresenter presenter) =>
            new(presenter, () => RaisePropertyChanged(nameof(DiagnosticViewModel)));

        /// <summary>
        /// The selected check reads CurrentPinnedStep when it is evaluated, not when the item is
        /// created, so it follows later opens and closes.
        /// </summary>
        private PinnedStepViewModel CreatePinnedStepViewModel(PinnedStepItem item, Action clickAction) =>
            new(item.Id, item.IconString, item.PinnedColorCode,
                () => CreateUserStepViewModel(item.CreatePresenter()), clickAction,
                () => CurrentPinnedStep.SelectOrFalse(step => step.Id.Equals(item.Id)));

        /// <summary>Quits this instance.</summary>
        public void Quit() => Presenter.OnAskToQuit.Start();
        /// <summary>Pauses this instance.</summary>
        public void Pause() => Presenter.OnPause.Start();
        /// <summary>Goes the back.</summary>
        public void GoBack() => Presenter.OnGoBack.Start();
        /// <summary>Reloads this instance.</summary>
        public void Reload() => Presenter.OnReload.Start();
        /// <summary>States the check.</summary>
        public void StateCheck() => Presenter.OnStateCheck.Start();
        /// <summary>Toggles the pinned step size.</summary>
        public void TogglePinnedStep() => Presenter.OnTogglePinnedStepSize.Start();
        /// <summary>Opens or closes the diagnostic panel.</summary>
        public void ToggleDiagnosticPanel() => Presenter.OnToggleDiagnosticMode.Start();
        /// <summary>Handles the device back gesture.</summary>
        public void DeviceBack() => Presenter.OnDeviceBack.Start();
        /// <summary>Applies measure specifications from the platform layout.</summary>
        /// <param name="measureSpec">View dimensions suitable for recomputing grid and other size-dependent presentation.</param>
        public void SetMeasureSpecifications(MeasureSpec measureSpec)
        {
            (_screenWidthProvider as ScreenWidthProvider)?.SetMeasureSpecs(measureSpec);
            // The screen width is updated first so that the step reads the new measure specs when
            // it recalculates.
            UserStepViewModel.IfSome(m => m.SetMeasureSpecsCommand());
        }

        /// <summary>Closes the pinned step.</summary>
        public void ClosePinnedStep()
        {
            // The local selection is cleared before the presenter hears of the close. Observers
            // are notified only after both.
            CurrentPinnedStep = Actually.No<PinnedStepViewModel>();
            Presenter.OnClosedPinnedStep.Start();
            RaisePropertyChanged(nameof(CurrentPinnedStep));
        }

        private void TogglePinnedStep(PinnedStepItem item)
        {
            // Tapping the open pinned step closes it; tapping any other pinned step switches to
            // that one.
            if (CurrentPinnedStep.TryGetValue(out var stepViewModel) &&
                stepViewModel.Id.Equals(item.Id))
            {
                Presenter.OnClosedPinnedStep.Start();
                CurrentPinnedStep = Actually.No<PinnedStepViewModel>();
            }
            else
            {
                Presenter.OnOpenedPinStep.Start(item.Id);
                // If the id is not in PinnedSteps, this yields none, and the presenter has still
                // been told the step was opened.
                CurrentPinnedStep = PinnedSteps.FirstOrNone(s => s.Id.Equals(item.Id));
            }

            RaisePropertyChanged(nameof(CurrentPinnedStep));
        }

        void IExecutionView.AddPinnedSteps(IReadOnlyList<PinnedStepItem> pinnedSteps)
        {
            foreach (var step in pinnedSteps)
            {
                // Each toggle closure captures its own PinnedStepItem, because foreach gives every
                // iteration a fresh variable.
                var i = CreatePinnedStepViewModel(step, () => TogglePinnedStep(step));
                PinnedSteps.Add(i);
                // A newly added step becomes current only if pinned-step memory names it as
                // active. If several do, the last one wins.
                if (_pinnedStepMemory != null &&
                    _pinnedStepMemory.GetActivePinnedStep().SelectOrFalse(x => x.Equals(step.Id)))
                {
                    CurrentPinnedStep = i.ToSome();
                    CurrentPinnedStep.IfSome(x => x.ReloadPinnedContent());
                    RaisePropertyChanged(nameof(CurrentPinnedStep));
                }
            }
        }

        /// <summary>Initializes the specified presenter.</summary>
        public void Initialize(
            IBleStatusBarPresenter   bleStatusBarPresenter,
            ITransitionPresenter     transitionPresenter,
            bool                     canToggleDiagnosticMode,
            IMaybe<Either<IUserStepPresenter, IDiagnosticStatePresenter>>   step,
            List<PinnedStepItem>     pinnedSteps,
            IMaybe<PinnedStepId>     activePinnedStep,
            ColorCode                bannerColor,
            string                   appIcon,
            string                   workflowName,
            bool                     canGoBack,
            bool                     canPause,
            bool                     canQuit,
            bool                     canReload,
            bool                     canScan,
            IPinnedStepMemory        pinnedStepMemory,
            bool                     useAnimations,
            bool                     isSubWorkflow,
            bool                     hasBleIntention,
            IMaybe<ElbeRix.Flow.Client.Presenter.Execution.Diagnostic.DiagnosticPanelViewPresenter> diagnosticPanelPresenter)
        {
            // Initialize rebuilds the transition model and appends pinned steps without clearing
            // PinnedSteps, so calling it twice duplicates entries.
            TransitionViewModel =
               new Maybe<TransitionViewModel>(new TransitionViewModel(transitionPresenter, this, RaisePropertyChanged));
            BannerColor = bannerColor;
            AppIcon = appIcon;
            WorkflowName = workflowName;
            // Device back is enabled only inside a subworkflow, and only here; UpdateStep does not
            // change it.
            DeviceBackEnabled = isSubWorkflow;
            CanQuit = canQuit;
            CanGoBack = canGoBack;
            CanPause = canPause;
            CanReload = canReload;
            _pinnedStepMemory = pinnedStepMemory;
            CanToggleDiagnosticMode = canToggleDiagnosticMode;
            foreach (var pinnedStep in pinnedSteps)
                PinnedSteps.Add(CreatePinnedStepViewModel(pinnedStep, () => TogglePinnedStep(pinnedStep)));

            (this as IExecutionView).UpdateStep(
               step, canGoBack, canPause, canQuit, canReload, canScan,
               hasBleIntention, ExecutionMovement.None);

            if (activePinnedStep.TryGetValue(out var pinnedStepId))
            {
                // An active id that does not match any pinned step leaves CurrentPinnedStep as
                // none, with no notification raised.
                CurrentPinnedStep = PinnedSteps.FirstOrNone(s => s.Id.Equals(pinnedStepId));
                CurrentPinnedStep.IfSome(x => x.ReloadPinnedContent());
            }

            DiagnosticPanelViewModel = diagnosticPanelPresenter.Select(x => new DiagnosticPanelViewModel(x, _diagnosticPanelStrings));
            RaisePropertyChanged(nameof(DiagnosticPanelViewModel));
        }

        /// <summary>
        /// Exactly one of the step models ends up as some: Left gives a user step, Right gives
        /// diagnostics, and no step gives neither.
        /// </summary>
        void IExecutionView.UpdateStep(IMaybe<Either<IUserStepPresenter, IDiagnosticStatePresenter>> step,
           bool canGoBack, bool canPause, bool canQuit, bool canReload, bool canScan,
           bool hasBleIntention, ExecutionMovement movement)
        {
            CanPause = canPause;
            CanQuit = canQuit;
            CanGoBack = canGoBack;
            CanReload = canReload;
            // Creating a new user step replaces the old one. Content changes the old one reports
            // afterwards are ignored.
            UserStepViewModel = step.Bind(e => e.Left()).Select(CreateUserStepViewModel);
            // canScan, hasBleIntention and movement are not used here. The permission flags are
            // set without raising change notifications.
            CanExpandUserStep = UserStepViewModel.SelectOrFalse(userStep => userStep.ContainsGridOrCalendar());

            DiagnosticViewModel = step.Bind(e => e.Right()).Select(CreateDiagnosticViewModel);
            RaisePropertyChanged(nameof(UserStepViewModel));
            RaisePropertyChanged(nameof(DiagnosticViewModel));
            RaisePropertyChanged(nameof(CanExpandUserStep));
        }

        /// <summary>
        /// Refreshes whether the user step can be expanded when the content of the current step changes.
        /// </summary>
        private void OnUserStepContentChanged(UserStepViewModel step)
        {
            // Ignore stale notifications from a step that is no longer the current one.
            if (UserStepViewModel.TryGetValue(out var current) && ReferenceEquals(current, step))
            {
                // The value is recomputed because grid or calendar content can appear after the
                // step was first built.
                CanExpandUserStep = current.ContainsGridOrCalendar();
                RaisePropertyChanged(nameof(CanExpandUserStep));
            }
        }

        /// <summary>Pinneds the step mode changed.</summary>
        void IExecutionView.PinnedStepDisplayModeChanged(IPinnedStepMemory pinnedStepMemory) => RaisePropertyChanged(nameof(HalfScreen));

        /// <summary>Removes the pinned steps.</summary>
        /// <param name="pinnedStepIds">The pinned step ids.</param>
        void IExecutionView.RemovePinnedSteps(IReadOnlyCollection<PinnedStepId> pinnedStepIds)
        {
            foreach (var id in pinnedStepIds)
            {
                // Clearing the current step comes before removal, so the UI never holds a selected
                // step that is missing from the list.
                if (CurrentPinnedStep.TryGetValue(out var StepViewModel))
                {
                    if (StepViewModel.Id.Equals(id))
                    {
                        CurrentPinnedStep = Actually.No<PinnedStepViewModel>();
                        RaisePropertyChanged(nameof(CurrentPinnedStep));
                    }
                }

                // removing
                if (PinnedSteps.FirstOrNone(p => p.Id.Equals(id)).TryGetValue(out var viewModel))
                {
                    // Ids that are not present are ignored, so removing an unknown or repeated id
                    // does nothing.
                    PinnedSteps.Remove(viewModel);
                }
            }
        }

        /// <summary>Shows checkpoint information</summary>
        /// <param name="title">The checkpoint title.</param>
        /// <param name="text">The checkpoint text.</param>
        void IExecutionView.ShowCheckpoint(string title, string text)
        {
            var args = new CheckpointInformationEventArgs(title, text);
            // A null delegate means no page is listening. Raising the checkpoint now would lose
            // it.
            if (_displayCheckpoint == null)
            {
                // No handler attached yet. Queue it; the add accessor delivers it.
                _pendingCheckpoints.Enqueue(args);
                return;
            }
            _displayCheckpoint(this, args);
        }

        /// <summary>Transitions to execution view.</summary>
        /// <param name="executionId">The execution id.</param>
        public void TransitionToExecutionView(ExecutionId executionId) =>
           TransitionedToSubworkflow?.Invoke(this,
                new TransitionedToSubworkflowExecutionViewEventArgs((Guid)executionId));

        /// <summary>Transitions to sub task dialog.</summary>
        /// <param name="errandListId">The sub task dialo id.</param>
        void IExecutionView.TransitionToErrandListView(Guid errandListId) =>
           TransitionedToSubTaskDialog?.Invoke(this,
                new TransitionedToErrandListViewEventArgs(errandListId));

        /// <summary>Transitions to grid row view.</summary>
        /// <param name="gridInstanceId">The grid instance id.</param>
        /// <param name="gridRowId">The grid row id.</param>
        void IExecutionView.TransitionToGridRowView(GridInstanceId gridInstanceId, GridRowId gridRowId) =>
            TransitionedToGridAddRowDetailView?.Invoke(this,
                new TransitionedToGridAddRowDetailViewEventArgs(gridInstanceId, gridRowId));

        /// <summary>Transitions to home view.</summary>
        /// <param name="appId">The application id.</param>
        void IExecutionView.TransitionToHomeView(IMaybe<AppId> appId) =>
            TransitionedToHomeView?.Invoke(this, new TransitionedToHomeViewEventArgs(appId.ToSome().Otherwise(Actually.No<AppId>())));

        /// <summary>Transitions to content view.</summary>
        /// <param name="packageId">The package id.</param>
        /// <param name="appId">The application id.</param>
        public void TransitionToContentView(ApplicationPackageId packageId, AppId appId) =>
            TransitionedToContentView?.Invoke(this, new TransitionedToContentViewEventArgs(packageId, appId));

        /// <summary>Transitions to inbox view.</summary>
        /// <param name="packageId">The package id.</param>
        /// <param name="inboxTransition">The inbox transition.</param>
        public void TransitionToInboxView(IMaybe<ApplicationPackageId> packageId, InboxTransition inboxTransition) =>
            TransitionedToInboxView?.Invoke(this, new TransitionedToInboxViewEventArgs(packageId, inboxTransition));

        /// <summary>Transitions to search view.</summary>
        /// <param name="appId">The application id.</param>
        public void TransitionToSearchView(IMaybe<AppId> appId) =>
            TransitionedToHomeView?.Invoke(this, new TransitionedToHomeViewEventArgs(appId.ToSome().Otherwise(Actually.No<AppId>())));

        /// <summary>Transitions to list selection list view.</summary>
        /// <param name="instanceId">The instance id.</param>
        void IExecutionView.TransitionToListSelectionListView(ListSelectionInstanceId instanceId) =>
            TransitionedToListSelectionView?.Invoke(this, new TransitionedToListSelectionViewEventArgs(instanceId));

        /// <summary>Transitions to previous view.</summary>
        void IExecutionView.TransitionToPreviousView() =>
            TransitionedToPreviousView?.Invoke(this, EventArgs.Empty);

        /// <summary>Transitions to signature view.</summary>
        /// <param name="instanceId">The instance id.</param>
        void IExecutionView.TransitionToSignatureView(SignatureInstanceId instanceId) =>
            TransitionedToSignatureView?.Invoke(this, new TransitionedToSignatureViewEventArgs(instanceId));

        /// <summary>Transitions to annotation view.</summary>
        /// <param name="instanceId">The camera instance id.</param>
        public void TransitionToAnnotationView(CameraInstanceId instanceId) =>
            TransitionedToAnnotationView?.Invoke(this, new Either<TransitionedToCameraAnnotationViewEventArgs, TransitionedToGalleryFileAnnotationViewEventArgs>(new TransitionedToCameraAnnotationViewEventArgs(instanceId)));

        /// <summary>Transitions to annotation view.</summary>
        /// <param name="instanceId">The gallery file instance id.</param>
        /// <param name="fileExtensionType">The file extension type.</param>
        public void TransitionToAnnotationView(Guid instanceId, FileExtensionType fileExtensionType) =>
            TransitionedToAnnotationView?.Invoke(this, new Either<TransitionedToCameraAnnotationViewEventArgs, TransitionedToGalleryFileAnnotationViewEventArgs>(new TransitionedToGalleryFileAnnotationViewEventArgs(instanceId, fileExtensionType)));

        /// <summary>Transitions to grid fullscreen view.</summary>
        /// <param name="gridInstanceId">The grid instance id.</param>
        void IExecutionView.TransitionToGridFullscreenView(GridInstanceId gridInstanceId) { }

        /// <summary>Shows BLE device picker.</summary>
        void IExecutionView.ShowBleDevicePicker() { }

        /// <summary>Shows BLE data error bubble.</summary>
        /// <param name="message">Error message to display.</param>
        public void ShowBleDataError(string message) { }

        /// <summary>Updates the diagnostic panel presenter state.</summary>
        /// <param name="diagnosticPanelPresenter">The diagnostic panel presenter (Some when diagnostics are enabled).</param>
        public void UpdateDiagnosticPanelState(IMaybe<DiagnosticPanelViewPresenter> diagnosticPanelPresenter)
        {
            // A none presenter clears the panel model, which hides the diagnostic panel.
            DiagnosticPanelViewModel = diagnosticPanelPresenter.Select(x => new DiagnosticPanelViewModel(x, _diagnosticPanelStrings));
            RaisePropertyChanged(nameof(DiagnosticPanelViewModel));
        }

        /// <summary>
        /// Sets the busyness of the load mask during an outside async event.
        /// </summary>
        /// <param name="isBusy">Whether to show the mask.</param>
        public void SetBusyness(bool isBusy)
        {
            SetLoadMaskBusyness(isBusy);
        }

        /// <summary>
        /// False until Initialize supplies pinned-step memory. Changes are announced through
        /// PinnedStepDisplayModeChanged.
        /// </summary>
        public bool HalfScreen => _pinnedStepMemory?.GetPinnedStepSize() ?? false;

    }

}
