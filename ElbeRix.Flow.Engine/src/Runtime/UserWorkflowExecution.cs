using Client.Glossary;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Extensions;
using ElbeRix.Flow.Engine.Logging;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Runtime.State;
using ElbeRix.Flow.Engine.Runtime.Step;
using ElbeRix.Flow.Engine.Runtime.UI;
using ElbeRix.Flow.Engine.Values;
using ElbeRix.Framework;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Runtime;

/// <summary>
/// A run of a workflow with a user: it moves forward from rest to rest (a user step, a breakpoint, the
/// end), back to earlier user steps, and saves and reads its state.
/// </summary>
public sealed class UserWorkflowExecution
{
    private readonly StepRunner _runner;
    private readonly bool _isDiagnosticRun;
    private readonly bool _throwExceptionOnUnhandledError;
    private HashSet<Guid> _breakpoints = [];

    private UserWorkflowExecution(Workflow workflow, IExecutionContext context, RestingState state, bool isDiagnosticRun, bool throwExceptionOnUnhandledError)
    {
        Workflow = workflow;
        ExecutionContext = context;
        State = state;
        _runner = new StepRunner(context);
        _isDiagnosticRun = isDiagnosticRun;
        _throwExceptionOnUnhandledError = throwExceptionOnUnhandledError;
    }

    public Workflow Workflow { get; }
    public IExecutionContext ExecutionContext { get; }
    public RestingState State { get; private set; }
    public ExecutionId Identity => ExecutionContext.ExecutionIdentity;
    public AppId AppId => Workflow.AppId;
    public AppVersion AppVersion => Workflow.AppVersion;
    public IReadOnlyList<WorkflowStepInstance> Trail => State.Trail;
    public bool CanMoveForward => State is not EndRestingState;

    /// <summary>
    /// A new execution resting before <paramref name="start"/>, in a context made for it. A diagnostic run
    /// hands its queued executions on as <see cref="ExecutionMode.DiagnosticRun"/>; errors other than
    /// workflow failures are thrown or, without <paramref name="throwExceptionOnUnhandledError"/>, become
    /// design failures.
    /// </summary>
    public static async Task<UserWorkflowExecution> Create(WorkflowStep start, ICanCreateExecutionContexts contexts, IWorkflowSupplier workflowSupplier,
        IModuleVersionedSupplier moduleSupplier, IAppLogger appLogger, IEnvironment<Value> environment, bool isDiagnosticRun = false, bool throwExceptionOnUnhandledError = false)
    {
        var workflow = start.Workflow;
        var context = await contexts.CreateExecutionContext(contexts.CreateUniqueExecutionIdentity(), workflowSupplier, moduleSupplier,
            workflow.PreventUserGoBack, workflow.PreventUserToPause, appLogger, includePreloadResources: true);
        return new(workflow, context, new InitialRestingState(await StepRunner.StartVariables(start, environment), start), isDiagnosticRun, throwExceptionOnUnhandledError);
    }

    /// <summary>
    /// Runs until the next rest; true when it came to the end. The inputs of the user step shown set
    /// their variables first. A failure leaves the execution where it rested.
    /// </summary>
    public async Task<Result<bool, WorkflowFailure>> MoveForward(IUserWorkflowExecutionListener listener, ExecutionMode executionMode = ExecutionMode.Normal, bool breakOnNext = false)
    {
        var mode = _isDiagnosticRun ? ExecutionMode.DiagnosticRun : executionMode;
        var variables = State.Variables.ToDictionary();
        var trail = State.Trail.ToList();
        var resume = State is DiagnosticRestingState;
        WorkflowStep step;
        switch (State)
        {
            case EndRestingState:
                return true;
            case UserStepRestingState user:
                StepRunner.SetInputs(user.UserStepInstance.InteractionItems, variables);
                listener.OnExitedStep(user.UserStepInstance);
                step = user.UserStepInstance.Step;
                break;
            default:
                step = State is DiagnosticRestingState diagnostic ? diagnostic.Step : ((InitialRestingState)State).Start;
                break;
        }
        try
        {
            if (State is UserStepRestingState)
                step = StepRunner.Next(step, step.Next);
            while (true)
            {
                if (!resume && (breakOnNext || _breakpoints.Contains(step.Id.Value)))
                {
                    State = new DiagnosticRestingState(variables, trail, step);
                    return false;
                }
                resume = false;
                var instance = step is UserStep userStep ? await _runner.Enter(userStep, variables) : new WorkflowStepInstance(new(Guid.NewGuid()), step, variables.ToDictionary());
                trail.Add(instance);
                listener.OnEnteredStep(instance);
                _runner.Log(step);
                if (instance is UserStepInstance userInstance)
                {
                    State = new UserStepRestingState(variables, trail, userInstance);
                    return false;
                }
                if (step is EndStep)
                {
                    State = new EndRestingState(variables, trail);
                    return true;
                }
                var next = await _runner.Run(step, variables, entries => listener.OnQueuedExecutions(entries, mode), CancellationToken.None);
                listener.OnExitedStep(instance);
                step = StepRunner.Next(step, next);
            }
        }
        catch (MachineWorkflowFailureException e)
        {
            return e.Failure;
        }
        catch (Exception e) when (!_throwExceptionOnUnhandledError)
        {
            return new WorkflowDesignFailure(step.Name, e.Message, e.ToString());
        }
    }

    /// <summary>
    /// The step passes after <paramref name="stepInstance"/> whose steps are irreversible.
    /// </summary>
    public IReadOnlyList<WorkflowStepInstance> GetIrreversibleStepsOnMoveBackTo(UserStepInstance stepInstance) =>
        [.. Trail.Skip(Position(stepInstance) + 1).Where(instance => instance.Step.Irreversible)];

    public bool CanMoveBackToWithConsequence(UserStepInstance stepInstance) => Position(stepInstance) >= 0;

    public bool CanMoveBackTo(UserStepInstance stepInstance) => CanMoveBackToWithConsequence(stepInstance) && GetIrreversibleStepsOnMoveBackTo(stepInstance).Count == 0;

    /// <summary>
    /// Rests again at the user step pass, with the variables and inputs it had; gives the passes taken back.
    /// Throws when the pass is not on the trail, or irreversible steps follow it and crossing them is not allowed.
    /// </summary>
    public IReadOnlyCollection<WorkflowStepInstance> MoveBack(UserStepInstance stepInstance, bool allowBackingOverIrreversibleSteps = false)
    {
        if (!(allowBackingOverIrreversibleSteps ? CanMoveBackToWithConsequence(stepInstance) : CanMoveBackTo(stepInstance)))
            throw new InvalidOperationException($"Cannot move back to '{stepInstance.Step.Name}'");
        var position = Position(stepInstance);
        var removed = Trail.Skip(position + 1).ToList();
        State = new UserStepRestingState(stepInstance.Variables, [.. Trail.Take(position + 1)], stepInstance);
        return removed;
    }

    /// <summary>
    /// Stops before the steps of these ids from now on.
    /// </summary>
    public void SetBreakpoints(List<Guid> breakpoints) => _breakpoints = [.. breakpoints];

    /// <summary>
    /// Saves the state to the context's state storage; a root execution then keeps only the treasures
    /// that the state or its queued executions refer to.
    /// </summary>
    public async ValueTask Save()
    {
        var state = SavedState.Of(State);
        var storage = ExecutionContext.StateStorage;
        await ValueStore.StoreValue(storage.StateEntryKey, state, storage.StateStorage, ExecutionContext.Treasurer);
        if (Identity != ExecutionContext.RootExecutionIdentity)
            return;
        var referenced = await ExecutionContext.TreasureReferenceProvider.GetReferencedTreasures(Identity);
        await ExecutionContext.TreasureCleaner.Comb(Identity, await state.FindBinaries().Select(t => t.Identity).Concat(referenced.ToAsyncEnumerable()).ToListAsync());
    }

    /// <summary>
    /// The execution saved in the context's state storage, of the context's app.
    /// </summary>
    public static async Task<UserWorkflowExecution> Read(IExecutionContext context)
    {
        var workflow = await context.WorkflowSupplier.SupplyWorkflowAsync(context.AppId, context.AppVersion, context.PackageId);
        var storage = context.StateStorage;
        var saved = await ValueStore.ReadValue(storage.StateEntryKey, storage.StateStorage, context.Treasurer);
        return new(workflow, context, await SavedState.Read(saved, workflow, new StepRunner(context)), false, false);
    }

    private int Position(WorkflowStepInstance stepInstance) => Trail.ToList().IndexOf(stepInstance);
}
