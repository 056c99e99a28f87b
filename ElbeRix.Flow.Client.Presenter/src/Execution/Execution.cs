/*
 * Declares the contract between the execution screen's presenter and its view. The presenter
 * exposes parameterless actions, plus one that carries the PinnedStepId of a pinned step being
 * opened. The view gets its full state once through Initialize. After that it is changed piecemeal
 * through UpdateStep, the pinned-step add and remove methods and UpdateDiagnosticPanelState, or
 * sent to another view through the Transition methods. The current step is an optional Either, so
 * at most one of a user step presenter or a diagnostic state presenter is shown at a time.
 * IPinnedStepMemory carries which pinned step is open and its size.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.Execution.BLE.Status;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.File;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution;

public interface IExecutionViewPresenter : IViewPresenter<IExecutionView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnAskToQuit { get; }
    PresenterAction OnPause { get; }
    PresenterAction OnGoBack { get; }
    PresenterAction OnReload { get; }
    PresenterAction OnStateCheck { get; }
    PresenterAction OnTogglePinnedStepSize { get; }
    PresenterAction OnToggleDiagnosticMode { get; }
    PresenterAction OnDeviceBack { get; }
    PresenterAction OnClosedPinnedStep { get; }
    PresenterAction<PinnedStepId> OnOpenedPinStep { get; }
}

public interface IExecutionView
{
    /// <summary>
    /// The step is an empty maybe when nothing is to be shown. The diagnostic panel presenter is
    /// optional as well, and can later be replaced through UpdateDiagnosticPanelState.
    /// </summary>
    void Initialize(IBleStatusBarPresenter bleStatusBarPresenter, ITransitionPresenter transitionPresenter, bool canToggleDiagnosticMode, IMaybe<Either<IUserStepPresenter, IDiagnosticStatePresenter>> step, List<PinnedStepItem> pinnedSteps, IMaybe<PinnedStepId> activePinnedStep, ColorCode bannerColor, string appIcon, string workflowName, bool canGoBack, bool canPause, bool canQuit, bool canReload, bool canScan, IPinnedStepMemory pinnedStepMemory, bool useAnimations, bool isSubWorkflow, bool hasBleIntention, IMaybe<DiagnosticPanelViewPresenter> diagnosticPanelPresenter);
    void AddPinnedSteps(IReadOnlyList<PinnedStepItem> pinnedSteps);
    /// <summary>
    /// Replaces the shown step and refreshes which toolbar commands are available. Movement tells
    /// the view whether the change went forward, backward or in no direction.
    /// </summary>
    void UpdateStep(IMaybe<Either<IUserStepPresenter, IDiagnosticStatePresenter>> step, bool canGoBack, bool canPause, bool canQuit, bool canReload, bool canScan, bool hasBleIntention, ExecutionMovement movement);
    void PinnedStepDisplayModeChanged(IPinnedStepMemory pinnedStepMemory);
    /// <summary>
    /// Pinned steps are added as whole items but removed by PinnedStepId alone.
    /// </summary>
    void RemovePinnedSteps(IReadOnlyCollection<PinnedStepId> pinnedStepIds);
    void ShowCheckpoint(string title, string text);
    void TransitionToErrandListView(Guid errandListId);
    void TransitionToGridRowView(GridInstanceId gridInstanceId, GridRowId gridRowId);
    void TransitionToHomeView(IMaybe<AppId> appId);
    void TransitionToListSelectionListView(ListSelectionInstanceId instanceId);
    void TransitionToPreviousView();
    void TransitionToSignatureView(SignatureInstanceId instanceId);
    void TransitionToGridFullscreenView(GridInstanceId gridInstanceId);
    void ShowBleDevicePicker();
    void TransitionToExecutionView(ExecutionId executionId);
    void TransitionToAnnotationView(CameraInstanceId instanceId);
    /// <summary>
    /// Overload for annotating a file given by Guid and extension type, beside the one taking a
    /// camera instance.
    /// </summary>
    void TransitionToAnnotationView(Guid instanceId, FileExtensionType fileExtensionType);
    void UpdateDiagnosticPanelState(IMaybe<DiagnosticPanelViewPresenter> diagnosticPanelPresenter);
    void SetBusyness(bool isBusy);
}

/// <summary>
/// Which pinned step is open and how large pinned steps show.
/// </summary>
public interface IPinnedStepMemory
{
    IMaybe<PinnedStepId> GetActivePinnedStep();
    /// <summary>
    /// The size is a bool, so pinned steps have only two sizes, and TogglePinnedStepSize flips
    /// between them.
    /// </summary>
    bool GetPinnedStepSize();
    /// <summary>
    /// Takes a maybe, so the open pinned step can also be set to none.
    /// </summary>
    void SetActivePinnedStep(IMaybe<PinnedStepId> pinnedStepId);
    void TogglePinnedStepSize();
}

/// <summary>
/// Wraps a Guid in a readonly record struct so pinned-step ids compare by value and are not mixed
/// up with other Guid ids.
/// </summary>
public readonly record struct PinnedStepId(Guid Value);
/// <summary>
/// A step pinned beside the current one; its user step gets a presenter of its own.
/// </summary>
public record PinnedStepItem(PinnedStepId Id, string IconString, ColorCode PinnedColorCode, Func<IUserStepPresenter> CreatePresenter);
/// <summary>
/// Direction of a step change passed to UpdateStep; None for a change with no direction.
/// </summary>
public enum ExecutionMovement
{
    None,
    Forward,
    Backward
}
