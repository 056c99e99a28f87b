using Client.Core;
using Client.Core.Execution;
using Client.Core.Failures;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Execution.Scanning;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls.Logic;
using ElbeRix.Flow.Client.Presenter.Link;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Model.Instructions;
using ElbeRix.Flow.Engine.Runtime.State;
using ElbeRix.Flow.Engine.Runtime.Step;
using ElbeRix.Flow.Engine.Runtime.State.Extensions;
using ElbeRix.Framework.Util;
using Client.Glossary;
using Engine.Parser.Syntax.Tokens;
using Engine.Scripting2.Runtime;
using ElbeRix.Flow.Engine.Runtime.UI;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution;

public interface IExecutionViewQuerist
{
    AppId GetAppId();
    string GetAppName();
    string GetAppIcon();
    ColorCode GetBannerColor();
    bool IsSubWorkflow();
    bool HasBleIntention();

    /// <summary>
    /// Where the execution rests now; a failure of the last move is the presenter's to remember.
    /// </summary>
    ExecutionStep GetStep();

    bool CanGoBack();

    /// <summary>
    /// Whether going back is possible only by undoing irreversible steps passed since.
    /// </summary>
    bool CanGoBackWithConsequences();

    /// <summary>
    /// Not at the end: a start would take an ended execution up again instead of beginning anew.
    /// </summary>
    bool CanPause();
    bool CanReload();

    /// <summary>
    /// The control presenters of the user step the execution rests at, and the one to focus.
    /// </summary>
    UserStepControls CreateUserStepControls(IUserStepNavigation step);

    /// <summary>
    /// The pinned step passes of the job and of the jobs it runs under, each with a user step presenter of the pass as it
    /// was left (its controls without the step's button: it moves nothing on).
    /// </summary>
    IReadOnlyList<PinnedStepItem> GetPinnedSteps();
}

public interface IExecutionViewMutator
{
    /// <summary>
    /// A new execution runs to its first rest; one taken up (or resumed from its saved state) rests where it was.
    /// </summary>
    Task<ExecutionStep> Start(Action<string> progress);

    /// <summary>
    /// Runs to the next rest, through machine steps and sub-workflows (each step's name goes to
    /// <paramref name="progress"/>), and saves the state there; a workflow failure comes as
    /// <see cref="ExecutionStep.Failed"/> with the execution left where it rested.
    /// </summary>
    Task<ExecutionStep> MoveForward(Action<string> progress, bool breakOnNext = false);

    /// <summary>
    /// Back to the user step before the one shown (or, at the end, to the last one), and saved there;
    /// over irreversible steps only if <paramref name="overIrreversibleSteps"/>.
    /// </summary>
    Task<ExecutionStep> MoveBack(bool overIrreversibleSteps = false);

    Task Reload();

    /// <summary>
    /// Saves the state and lets the execution go from memory; a start takes it up from the saved state.
    /// </summary>
    Task Pause();

    /// <summary>
    /// Ends the execution and forgets its state.
    /// </summary>
    Task Quit();

    Task WaitFor(int milliseconds);

    /// <summary>
    /// Gives the job the designer's break points, so a run stops at them.
    /// </summary>
    void ApplyBreakpoints(IBreakpointService breakpointService);

    /// <summary>
    /// After an input of the step shown changed from <paramref name="before"/>: if a data source of the step names
    /// its variable, the data sources run again and the controls after it are made anew. Gives the index of the
    /// first control made anew; none when nothing was reloaded.
    /// </summary>
    Task<IMaybe<int>> ReloadOnInputChange(InteractionItem item, Value before);

    /// <summary>
    /// A scanned value for the step shown's scanner trigger: it fills the trigger's input (and, if a data source
    /// depends on it, reloads what follows). Gives the index of the input filled; none when no trigger takes it.
    /// </summary>
    Task<IMaybe<int>> TakeScan(string value);
}

/// <summary>
/// What the execution view shows: a user step, a failure, a stop for diagnostics or the end.
/// </summary>
public abstract record ExecutionStep
{
    public sealed record User(StepInstanceId InstanceId, Guid StepId, IMaybe<int> AutoForwardMs) : ExecutionStep;
    public sealed record Failed(string StepName, string Message) : ExecutionStep;
    public sealed record Halted(string StepName, BreakPointType Type) : ExecutionStep;
    public sealed record Ended : ExecutionStep;
}

/// <summary>
/// A user step's control presenters and the index of the one that takes the focus.
/// </summary>
public sealed record UserStepControls(IReadOnlyList<IStepControl> Controls, IMaybe<int> FocusIndex);

/// <summary>
/// Runs one job of Client.Core for the execution view: its moves through the engine (machine
/// steps answered by Client.Core's connector task executor, queued executions handed on by the
/// job), its saved state, and the control presenters of the user step it rests at.
/// </summary>
public partial class ExecutionBridge(
    Job job,
    ControlPresenterFactory controlPresenterFactory,
    IGridViewModeProvider gridViewModeProvider,
    IExceptionCatcher exceptionCatcher,
    Action<ExecutionStartInfo> clear,
    ExecutionStartInfo startInfo,
    BleIntention bleIntention,
    SoundAndVibrationErrorFeedbackService errorFeedbackService,
    TriggerContainer<UserStepRestingStateId> triggerContainer,
    IExecutionStarterState executionStarterState,
    IClientStateContainer clientStateContainer,
    IAutoFocusControlHandler autoFocusControlHandler,
    IScannerIntention scannerIntention,
    IExecutionRunState executionRunState,
    TimeProvider timeProvider,
    ILinkProvider linkProvider,
    IJobManager jobManager,
    IUIThreadRunner uiThreadRunner,
    PresenterActionFactory presenterActionFactory) : IExecutionViewQuerist, IExecutionViewMutator
{
    private readonly ScanTriggerFactory _triggers = new();

    /// <summary>
    /// One move or reload of the job at a time: a reload for an input change must not run into a move.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);

    public AppId GetAppId() => job.ApplicationId;

    public string GetAppName() => job.AppName;

    public string GetAppIcon() => job.SubWorkflowIcon.Otherwise(() => App().Select(app => app.Icon).Otherwise(""));

    public ColorCode GetBannerColor() => App().Bind(app => ColorCode.Parse(app.Color)).Otherwise(ColorCode.Black);

    public bool IsSubWorkflow() => job.ParentJob.IsSome();

    public bool HasBleIntention() => bleIntention.HasIntention;

    public ExecutionStep GetStep() => job.CurrentExecutionState switch
    {
        UserStepRestingState user => new ExecutionStep.User(user.UserStepInstance.Id, user.UserStepInstance.Step.Id.Value, user.UserStepInstance.AutoMoveForwardInMs),
        DiagnosticRestingState diagnostic => new ExecutionStep.Halted(diagnostic.Step.Name, KindOf(diagnostic.Step)),
        _ => new ExecutionStep.Ended(),
    };

    public bool CanGoBack() => !job.PreventUserGoBack && PreviousUserStep(overIrreversibleSteps: false).IsSome();

    public bool CanGoBackWithConsequences() => !job.PreventUserGoBack && !CanGoBack() && PreviousUserStep(overIrreversibleSteps: true).IsSome();

    public bool CanPause() => job.CanPause && !job.IsAtEOW;

    public bool CanReload() => job.CanReload;

    public UserStepControls CreateUserStepControls(IUserStepNavigation step)
    {
        var items = CurrentItems();
        var focused = items.FirstIndexOrNone(item => autoFocusControlHandler.ShouldFocusControl(items, item, hasActiveScannerEvent: false));
        var controls = controlPresenterFactory.Create(items, step,
            item => focused.SelectOrFalse(index => ReferenceEquals(items[index], item)), GetBannerColor(), gridViewModeProvider.GetViewMode(), this);
        return new UserStepControls(controls, controls.FirstIndexOrNone(control => control.TakesFocus));
    }

    public IReadOnlyList<PinnedStepItem> GetPinnedSteps() => [.. PinnedPasses(job).Select(pass => new PinnedStepItem(new PinnedStepId(pass.Id.Value), pass.Step.Pin!.Icon,
        ColorCode.Parse(pass.Step.Pin.Color).Otherwise(GetBannerColor()), () => PinnedStepPresenter(pass)))];

    public Task<ExecutionStep> Start(Action<string> progress)
    {
        if (job.IsAtBOW)
            return MoveForward(progress);
        StartTriggers();
        return Task.FromResult(GetStep());
    }

    public Task<ExecutionStep> MoveForward(Action<string> progress, bool breakOnNext = false) => Gated(() => exceptionCatcher.Catch(async () =>
    {
        try
        {
            await job.MoveForward(new ProgressListener(progress).ToSome<IJobListener>(), breakOnNext: breakOnNext);
        }
        catch (OperationFailedException failure) when (failure.OperationFailure is { OperationContext: OperationContext.WorkflowStep step } operationFailure
                                                        && operationFailure.FailureReason is not FailureReason.Known { Kind: KnownReasonKind.SessionExpired })
        {
            await errorFeedbackService.Notify();
            return new ExecutionStep.Failed(step.StepName, FailureText(failure));
        }
        await job.SaveState();
        EndErrand();
        StartTriggers();
        return GetStep();
    }, exception => exception));

    public Task<ExecutionStep> MoveBack(bool overIrreversibleSteps = false) => Gated(async () =>
    {
        if (PreviousUserStep(overIrreversibleSteps).TryGetValue(out var previous))
        {
            job.MoveBack(previous, overIrreversibleSteps);
            await job.SaveState();
        }
        StartTriggers();
        return GetStep();
    });

    public Task Reload() => Gated(async () =>
    {
        await job.Reload();
        return true;
    });

    public void ApplyBreakpoints(IBreakpointService breakpointService) => breakpointService.ApplyTo(job);

    public Task<IMaybe<int>> ReloadOnInputChange(InteractionItem item, Value before) => Gated(async () =>
    {
        var index = CurrentItems().FirstIndexOrNone(current => ReferenceEquals(current, item));
        if (!index.IsSome() || item is not InputInteractionItem input || !IsDependedOn(input.OutputVariableName) || await Same(before, item.Value))
            return Actually.No<int>();
        await job.ReloadStepOnVariableChange(input.OutputVariableName);
        return index.Select(position => position + 1);
    });

    public Task<IMaybe<int>> TakeScan(string value) => Gated(async () =>
    {
        var variables = job.CurrentUserStepInstance?.Step.Triggers.Where(trigger => trigger.Kind == ScanTriggerFactory.Scanner).Select(trigger => trigger.Variable).ToList() ?? [];
        var index = CurrentItems().FirstIndexOrNone(item => item is InputInteractionItem input && variables.Contains(input.OutputVariableName));
        if (!index.TryGetValue(out var position) || !await _triggers.Scan(value))
            return Actually.No<int>();
        var variable = ((InputInteractionItem)CurrentItems()[position]).OutputVariableName;
        if (IsDependedOn(variable))
            await job.ReloadStepOnVariableChange(variable);
        return position.ToSome();
    });

    public async Task Pause()
    {
        await job.Pause();
        clear(startInfo);
    }

    public async Task Quit()
    {
        await jobManager.StopRunningExecution(job);
        clear(startInfo);
    }

    public Task WaitFor(int milliseconds) => Task.Delay(TimeSpan.FromMilliseconds(milliseconds), timeProvider);

    private async Task<T> Gated<T>(Func<Task<T>> run)
    {
        await _gate.WaitAsync();
        try
        {
            return await run();
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>
    /// The triggers of the user step the job rests at run (those of any other step the container ran stop);
    /// data that no input takes is traced in the app's log.
    /// </summary>
    private void StartTriggers() => job.StartTriggers(triggerContainer, _triggers, failure => job.AppLogger.LogStep(failure.Message, "trigger"));

    /// <summary>
    /// The pass as it was left: its controls without the step's button, none focused; it moves nothing on and reloads nothing.
    /// </summary>
    private UserStepPresenter PinnedStepPresenter(UserStepInstance pass) => new(pass.Id, pass.Step.Id.Value,
        step => new UserStepControls([.. controlPresenterFactory.Create(pass.InteractionItems, step, _ => false, GetBannerColor(), gridViewModeProvider.GetViewMode(), this).SkipLast(1)],
            Actually.No<int>()),
        () => Task.CompletedTask, (_, _) => Task.FromResult(Actually.No<int>()), _ => Task.FromResult(Actually.No<int>()), uiThreadRunner, presenterActionFactory);

    private static IEnumerable<UserStepInstance> PinnedPasses(Job of) =>
        of.ParentJob.Select(PinnedPasses).Otherwise([]).Concat(of.CurrentExecutionState.GetPinnedStepInstances());

    private IReadOnlyList<InteractionItem> CurrentItems() => job.CurrentUserStepInstance?.InteractionItems ?? [];

    /// <summary>
    /// Whether a data source of the step shown names the variable (as a name of its own, not as a member).
    /// </summary>
    private bool IsDependedOn(string variable) => variable.Length > 0 && (job.CurrentUserStepInstance?.Step.DataSources ?? []).Any(source =>
    {
        var tokens = Tokenizer.Tokenize(source.Expression);
        return tokens.Where((token, position) => token.Kind == TokenKind.Identifier && token.Text == variable && (position == 0 || !tokens[position - 1].Is("."))).Any();
    });

    private static async Task<bool> Same(Value before, Value after)
    {
        if (ReferenceEquals(before, after))
            return true;
        var printed = (await before.ToPrintedExpression()).Otherwise(null!);
        return printed != null && printed == (await after.ToPrintedExpression()).Otherwise(null!);
    }

    /// <summary>
    /// The user step pass to go back to: the one before the step shown, or the last one at the end.
    /// </summary>
    private IMaybe<UserStepInstance> PreviousUserStep(bool overIrreversibleSteps)
    {
        var passes = job.Trail.OfType<UserStepInstance>().ToList();
        if (job.CurrentUserStepInstance is { } current)
            passes = passes.TakeWhile(pass => pass != current).ToList();
        return passes.Count > 0 && (overIrreversibleSteps ? job.CanMoveBackToWithConsequence(passes[^1]) : job.CanMoveBackTo(passes[^1]))
            ? passes[^1].ToSome()
            : Actually.No<UserStepInstance>();
    }

    private IMaybe<App> App() => clientStateContainer.TryGetState().Bind(state =>
        state.Apps.TryGetValue(job.ApplicationId, out var app) ? app.Item2.ToSome() : Actually.No<App>());

    private static string FailureText(OperationFailedException failure) => failure.OperationFailure.FailureReason switch
    {
        FailureReason.AssertionFailed assertion => assertion.Message,
        FailureReason.AppDesignFailed design => design.Description,
        FailureReason.ConnectorReported reported => reported.Errors.ToDisplayText(),
        _ => failure.Message,
    };

    private static BreakPointType KindOf(WorkflowStep step) => step switch
    {
        UserStep => BreakPointType.UserStep,
        MachineStep or SubWorkflowStep => BreakPointType.MachineStep,
        Decision => BreakPointType.Decision,
        Assignment => BreakPointType.Assignment,
        Assertion => BreakPointType.Assertion,
        _ => BreakPointType.Event,
    };

    /// <summary>
    /// Reports each step the move enters by its name.
    /// </summary>
    private sealed class ProgressListener(Action<string> progress) : IJobListener
    {
        public void OnEnteredStep(WorkflowStepInstance stepInstance) => progress(stepInstance.Step.Name);

        public void OnExitedStep(WorkflowStepInstance stepInstance)
        {
        }

        public void OnBacktrack(IEnumerable<WorkflowStepInstance> stepInstances)
        {
        }
    }
}
