/*
 * Wraps one UserWorkflowExecution as a client job. It handles navigation (MoveForward, MoveBack,
 * Reload), state queries, and the Pause and Cancel lifecycle. Failure results from the execution
 * are thrown as exceptions through ToOperationFailedException. Jobs form a tree through ParentJob.
 * Sub-workflow jobs and diagnostic queued-execution jobs are built from a parent, registered in
 * the shared IJobStateContainer, and then the parent's state is saved. Cancel reads that tree back
 * from the container to remove descendants before removing itself. Creation, pause and cancel are
 * wrapped in telemetry spans whose parent context is looked up by ExecutionId.
 */
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using Client.Core.Failures;
using Client.Glossary;
using Engine.Scripting2;
using Engine.Scripting2.Runtime;
using Microsoft.Extensions.Logging;
using ElbeRix.Flow.Engine;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Logging;
using ElbeRix.Flow.Engine.Model.Steps.Controls;
using ElbeRix.Flow.Engine.Model.Triggers;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.State;
using ElbeRix.Flow.Engine.Runtime.State.Extensions;
using ElbeRix.Flow.Engine.Runtime.Step;
using ElbeRix.Flow.Engine.Runtime.UI;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;
using Telemetry;
using ElbeRix.Flow.Engine.Model.Dependency;

namespace Client.Core.Execution;

/// <summary>
///     This class is responsible for executing a flow (<see cref="UserWorkflowExecution" />).
/// </summary>
/// <remarks>
///     The execution is always user based, even if a step does not require user interaction.
/// </remarks>
public class Job
{
    /// <summary>
    /// The wrapped execution. Most properties read straight through to it, so their values follow
    /// the execution's current state rather than a copy taken at construction.
    /// </summary>
    private readonly UserWorkflowExecution _execution;
    private readonly IQueuedExecutionStorageManager _queuedExecutionStorageManager;
    private readonly IQueuedExecutionScheduler _queuedExecutionScheduler;
    /// <summary>
    /// Shared job registry. It is used to register children, to forget this job on pause and remove
    /// it on cancel, and to look up children by their parent id.
    /// </summary>
    private readonly IJobStateContainer _jobStateContainer;

    /// <summary>
    /// The preload map is converted to an immutable dictionary, so later changes to the caller's
    /// dictionary are not seen by this job.
    /// </summary>
    internal Job(string appName, UserWorkflowExecution execution, IJobStateContainer jobStateContainer, IQueuedExecutionStorageManager queuedExecutionStorageManager, IMaybe<Job> parentJob, IMaybe<string> subWorkflowIcon, IReadOnlyDictionary<string, PreloadResourceId> preloadResourceIdByVariableName, IQueuedExecutionScheduler queuedExecutionScheduler, AppContentKey appContentKey)
    {
        this._execution = execution;
        this._queuedExecutionStorageManager = queuedExecutionStorageManager;
        this._queuedExecutionScheduler = queuedExecutionScheduler;
        this._jobStateContainer = jobStateContainer;
        this.AppName = appName;
        this.AppContentKey = appContentKey;
        this.SubWorkflowIcon = subWorkflowIcon;
        this.PreloadResourceIdByVariableName = preloadResourceIdByVariableName.ToImmutableDictionary();
        this.ParentJob = parentJob;
    }

    /// <summary>
    /// ExecutionId is the key used for telemetry lookups, for queued execution groups and as the
    /// parent id recorded for child jobs.
    /// </summary>
    public ExecutionId ExecutionId => _execution.Identity;

    public AppVersion ApplicationVersion => _execution.AppVersion;

    public AppContentKey AppContentKey { get; }

    public AppId ApplicationId => _execution.AppId;

    /// <summary>
    /// Current client theme
    /// </summary>
    public ClientTheme CurrentClientTheme => _execution.ExecutionContext.ClientTheme;

    /// <summary>
    /// Name of the flow application
    /// </summary>
    public string AppName { get; }

    /// <summary>
    /// Parent flow (used when this flow is just another step of another flow)
    /// </summary>
    public IMaybe<Job> ParentJob { get; }

    public IMaybe<string> SubWorkflowIcon { get; }

    public IImmutableDictionary<string, PreloadResourceId> PreloadResourceIdByVariableName { get; }

    public IAppLogger AppLogger => _execution.ExecutionContext.AppLogger;

    public IExecutionContext ExecutionContext => _execution.ExecutionContext;

    /// <summary>
    /// This is set once, at the start of the flow, based on the Flow-Engine workflow configuration 
    /// This value cannot be changed later during the execution of the flow, as the configuration was part of the state on flow start (to avoid situations where owenr would change this value during execution based on user progress)
    /// </summary>
    public bool PreventUserGoBack => _execution.ExecutionContext.PreventUserGoBack;

    /// <summary>
    /// This is set once, at the start of the flow, based on the Flow-Engine workflow configuration 
    /// This value cannot be changed later during the execution of the flow, as the configuration was part of the state on flow start (to avoid situations where owenr would change this value during execution based on user progress)
    /// </summary>
    public bool PreventUserToPause => _execution.ExecutionContext.PreventUserToPause;

    /// <summary>
    /// Opposite of <see cref="PreventUserToPause"/>
    /// </summary>
    public bool CanPause => !_execution.ExecutionContext.PreventUserToPause;

    /// <summary>
    /// Is this job a diagnostic queued execution
    /// </summary>
    public bool IsDiagnosticQueuedExecution { get; private init; }

    /// <remarks>
    /// It will start the triggers from the current step onward
    /// </remarks>
    public void StartTriggers(
        TriggerContainer<UserStepRestingStateId> triggerContainer,
        ITriggerFactory triggerFactory,
        Action<TriggerDataFailure> onFailure)
    {
        // Triggers start only when the execution rests at a user step. In any other resting state
        // the call does nothing and onFailure is not invoked.
        if (_execution.State.AsUser(out var state))
            state.StartTriggers(triggerContainer, triggerFactory, _execution.ExecutionContext, onFailure);
    }

    /// <summary>
    /// This is when during execution, we reach a step that constains queued executions
    /// </summary>
    internal Task OnQueuedExecutions(IEnumerable<QueuedExecutionEntryPoint> entryPoints, ExecutionMode mode)
    {
        // Normal mode persists and schedules real queued executions. DiagnosticRun instead creates
        // child jobs flagged as diagnostic. Any other mode throws.
        return mode switch
        {
            ExecutionMode.Normal => QueueExecutions(entryPoints),
            ExecutionMode.DiagnosticRun => CreateDiagnosticQueuedExecutionJobs(entryPoints),
            _ => throw new ProgrammerSanityException($"Execution mode '{mode}' not supported")
        };
    }

    /// <summary>
    /// Entry points are stored one after another, each awaited before the next.
    /// </summary>
    private async Task QueueExecutions(IEnumerable<QueuedExecutionEntryPoint> entryPoints)
    {
        foreach (var entryPoint in entryPoints)
        {
            await _queuedExecutionStorageManager.CreateQueuedExecution(
                    this,
                    entryPoint.StartStepId,
                    entryPoint.ResolvedName,
                    entryPoint.CreatedAt,
                    entryPoint.Values);
        }

        // Scheduling happens once, after every entry is stored, keyed by this job's ExecutionId.
        // If any store call throws, nothing is scheduled.
        _queuedExecutionScheduler.QueueExecutionGroup(ExecutionId);
    }

    /// <summary>
    /// Children are created sequentially, and each creation also saves this job's state.
    /// </summary>
    private async Task CreateDiagnosticQueuedExecutionJobs(IEnumerable<QueuedExecutionEntryPoint> entryPoints)
    {
        foreach (var entryPoint in entryPoints)
            await CreateDiagnosticQueuedExecutionJob(entryPoint);
    }

    /// <summary>
    /// Returns true when the execution reached the end of the workflow. The listener is wrapped in
    /// a JobListenerForwarder bound to this job, and a failure result is thrown rather than
    /// returned.
    /// </summary>
    public async Task<bool> MoveForward(IMaybe<IJobListener> listener, ExecutionMode executionMode = ExecutionMode.Normal, bool breakOnNext = false)
    {
        var listenerForwarder = new JobListenerForwarder(listener, this);
        var result = await _execution.MoveForward(listenerForwarder, executionMode, breakOnNext);
        if (!result.TryGetSuccessOrFailure(out var didReachEnd, out var failure))
            throw failure.ToOperationFailedException();

        return didReachEnd;
    }

    /// <summary>
    /// True only at a user resting state whose current step has at least one data source and whose
    /// user step allows reloading.
    /// </summary>
    public bool CanReload => _execution.State.IsUser() && CurrentStepInstance.AsUser(out var userStepInstance) && userStepInstance.Step.DataSources.Count > 0 &&
                             userStepInstance.UserStep.AllowReloading;

    /// <summary>
    /// Delay in milliseconds before the current user step moves forward by itself, or None when the
    /// execution is not resting at a user step.
    /// </summary>
    public IMaybe<int> AutoForwarding
    {
        get
        {
            if (!_execution.State.IsUser() || !CurrentStepInstance.AsUser(out var userStepInstance))
                return Actually.No<int>();

            return userStepInstance.AutoMoveForwardInMs;
        }
    }

    /// <summary>
    /// Does nothing outside a user resting state. A failed reload is thrown as an exception.
    /// </summary>
    public async Task Reload()
    {
        if (_execution.State.AsUser(out var state))
        {
            var result = await state.Reload(_execution.ExecutionContext);
            if (result.TryGetFailure(out var failure))
                throw failure.ToOperationFailedException();
        }
    }

    /// <summary>
    /// Finds the first input interaction item whose output variable matches the changed name. It
    /// then reloads the controls that depend on it, using the item's index. It returns silently
    /// when there is no user state, no step plan or no matching item.
    /// </summary>
    public async Task ReloadStepOnVariableChange(string variableChange)
    {
        if (_execution.State.AsUser(out var state) && state.UserStepInstance.Plan.TryGetValue(out var userStepPlan))
        {
            // The index is a position in the current user step's InteractionItems. For example, if
            // the item at position 2 writes "city" and variableChange is "city", index 2 is passed
            // on.
            var interactionIndex = InteractionItems.FirstIndexOrNone(x => x is InputInteractionItem { OutputVariableName: var outputVariableName } && outputVariableName == variableChange);
            if (!interactionIndex.TryGetValue(out var index))
                return;

            var result = await state.ReloadOnDependentControlChange(_execution.ExecutionContext, index, userStepPlan);
            if (result.TryGetFailure(out var failure))
                throw failure.ToOperationFailedException();
        }
    }

    /// <summary>
    /// True while the execution is in its initial resting state; IsAtEOW below is true in its end
    /// state.
    /// </summary>
    public bool IsAtBOW => _execution.State.IsInitial();

    public bool IsAtEOW => _execution.State.IsEnd();

    /// <summary>
    /// When this returns true the execution rests in a diagnostic state and the out value is
    /// non-null.
    /// </summary>
    public bool IsStoppedForDiagnostic([NotNullWhen(true)] out DiagnosticRestingState? state) => _execution.State.AsDiagnostic(out state);

    public bool CanMoveForward => _execution.CanMoveForward;

    /// <returns>
    /// False if there is any problem with the step and can not be entered. 
    /// </returns>
    /// <remarks>
    /// Can not go back if there is a later step on other trail. 
    /// Can not cross an irreversible step.
    /// </remarks>
    public bool CanMoveBackTo(UserStepInstance stepInstance) => _execution.CanMoveBackTo(stepInstance);

    /// <summary>
    /// This is same as <see cref="CanMoveBackTo"/> but enables going back over irreversible steps. 
    /// User should be notified that all subsequent irreversible steps will be removed. 
    /// </summary>
    public bool CanMoveBackToWithConsequence(UserStepInstance stepInstance) => _execution.CanMoveBackToWithConsequence(stepInstance);

    /// <summary>
    /// Gets all subsequent steps in the full trail that are irreversible. 
    /// </summary>
    public IReadOnlyList<WorkflowStepInstance> GetIrreversibleStepsOnMoveBackTo(UserStepInstance stepInstance) => _execution.GetIrreversibleStepsOnMoveBackTo(stepInstance);

    /// <summary>
    /// The raw resting state, without the user-state filtering that the other members apply.
    /// </summary>
    public RestingState CurrentExecutionState => _execution.State;

    /// <remarks>
    /// BEWARE: This method may throw, if the step is not in the current trail. Use <see cref="CanMoveBackTo"/> to check first.
    /// </remarks>
    public IReadOnlyCollection<WorkflowStepInstance> MoveBack(UserStepInstance stepInstance, bool allowBackingOverIrreversibleSteps = false) => _execution.MoveBack(stepInstance, allowBackingOverIrreversibleSteps);

    /// <summary>
    /// Persists the execution. Pause and both child-creation paths call it.
    /// </summary>
    public ValueTask SaveState() => _execution.Save();

    /// <summary>
    /// Removal order is all sub-app descendants, then direct diagnostic children, then this job.
    /// Each removal also drops that execution's telemetry span. An exception is recorded on the
    /// stop span, logged and rethrown, and any removals already done stay done.
    /// </summary>
    internal async ValueTask Cancel()
    {
        var spanFactory = _execution.ExecutionContext.Telemetry;
        var telemetryParentContext = await spanFactory.GetExecutionStarterContext(ExecutionId);
        using var telemetrySpan = spanFactory.CreateStopExecution(_execution.ExecutionContext, telemetryParentContext);
        try
        {
            // Storage state is fetched once and given to the recursive lookup, which yields ids
            // lazily while the loop removes them.
            var subJobExecutionIds = GetSubAppJobs(_jobStateContainer.GetStorageState(), ExecutionId);
            foreach (var subQueueRunningJobState in subJobExecutionIds)
            {
                await _jobStateContainer.RemoveJobById(subQueueRunningJobState);
                await spanFactory.RemoveExecutionSpan(subQueueRunningJobState);
            }

            // Only diagnostic jobs whose parent is this job. The list is built before any of them
            // is removed.
            var diagnosticQueuedExecutionJobExecutionIds = GetDiagnosticQueuedExecutionJobs();
            foreach (var diagnosticQueuedExecutionJob in diagnosticQueuedExecutionJobExecutionIds)
            {
                await _jobStateContainer.RemoveJobById(diagnosticQueuedExecutionJob);
                await spanFactory.RemoveExecutionSpan(diagnosticQueuedExecutionJob);
            }

            await _jobStateContainer.RemoveJob(this);
            await spanFactory.RemoveExecutionSpan(ExecutionId);
        }
        catch (Exception ex)
        {
            telemetrySpan.Fail(ex);
            _execution.ExecutionContext.Telemetry.Logger.LogError(ex, "Failed to stop execution {ExecutionId}", ExecutionId);
            throw;
        }
    }

    /// <summary>
    /// Depth-first pre-order walk. Each child is yielded before its own descendants. For example,
    /// if A has children B and C and B has child D, a call for A yields B, D, C, with B and C in
    /// the order SubAppJobs enumerates them.
    /// </summary>
    private static IEnumerable<ExecutionId> GetSubAppJobs(JobStates state, ExecutionId parentId)
    {
        var childIds = state.SubAppJobs.Where(job => job.Value.ParentId == parentId).Select(job => job.Key);
        foreach (var childId in childIds)
        {
            yield return childId;
            foreach (var subChildId in GetSubAppJobs(state, childId))
                yield return subChildId;
        }
    }

    /// <summary>
    /// Materialised with ToList, so the result is not re-evaluated against the container as jobs
    /// are removed.
    /// </summary>
    public IList<ExecutionId> GetDiagnosticQueuedExecutionJobs()
    {
        return _jobStateContainer.GetStorageState()
            .DiagnosticQueuedExecutionJobs
            .Where(job => job.Value.ParentId == ExecutionId)
            .Select(job => job.Key)
            .ToList();
    }

    /// <summary>
    /// State is saved before the in-memory job is forgotten. Reversing the order would drop the job
    /// from memory before its latest state was persisted. Errors are recorded on the pause span,
    /// logged and rethrown.
    /// </summary>
    public async Task Pause()
    {
        var telemetryParentContext = await _execution.ExecutionContext.Telemetry.GetExecutionStarterContext(ExecutionId);
        using var telemetrySpan = _execution.ExecutionContext.Telemetry.CreatePauseExecution(_execution.ExecutionContext, telemetryParentContext);
        try
        {
            await SaveState();

            await _jobStateContainer.ForgetMemoryJob(this);
        }
        catch (Exception ex)
        {
            telemetrySpan.Fail(ex);
            _execution.ExecutionContext.Telemetry.Logger.LogError(ex, "Failed to pause execution {ExecutionId}", ExecutionId);
            throw;
        }
    }

    /// <summary>
    /// Null when the execution is not resting at a user step.
    /// </summary>
    public UserStepInstance? CurrentUserStepInstance => _execution.State.AsUser(out var userStepRestingState) ? userStepRestingState.UserStepInstance : null;

    /// <summary>
    /// Last step instance in the full trail, whatever kind of resting state the execution is in.
    /// </summary>
    public WorkflowStepInstance CurrentStepInstance => _execution.State.GetLastStepInstanceFromFullTrail();

    /// <summary>
    /// Empty outside a user resting state, so ReloadStepOnVariableChange finds no index there.
    /// </summary>
    private IReadOnlyList<InteractionItem> InteractionItems => _execution.State.AsUser(out var userStepRestingState) ? userStepRestingState.UserStepInstance.InteractionItems : ImmutableList<InteractionItem>.Empty;

    /// <summary>
    /// Builds the environment of values visible to the last step instance in the full trail.
    /// </summary>
    public IEnvironment<Value> GetEnvironmentForCurrentStep() => ElbeRix.Flow.Engine.Runtime.Execution.CreateEnvironmentForStep(_execution.State, _execution.ExecutionContext, _execution.State.GetLastStepInstanceFromFullTrail().Step);

    /// <summary>
    /// The resting state itself serves as the value environment.
    /// </summary>
    public IEnvironment<Value> GetCurrentState() => _execution.State;

    public IReadOnlyList<WorkflowStepInstance> Trail => _execution.Trail;

    /// <summary>
    /// Creates a diagnostic-run execution starting at the entry point's step with its values. It is
    /// wrapped in a child Job with this job as parent, no icon and this job's preload map, and
    /// flagged as a diagnostic queued execution.
    /// </summary>
    private async Task CreateDiagnosticQueuedExecutionJob(QueuedExecutionEntryPoint entryPoint)
    {
        var execution = await UserWorkflowExecution.Create(this._execution.Workflow.FindWorkflowStep(entryPoint.StartStepId), this.ExecutionContext, ExecutionContext.WorkflowSupplier,
            ExecutionContext.ModuleSupplier, ExecutionContext.AppLogger, entryPoint.Values, isDiagnosticRun: true);

        var job = new Job(entryPoint.ResolvedName, execution, _jobStateContainer, _queuedExecutionStorageManager, MaybeExtensions.ToSome(this), new None<string>(),
            PreloadResourceIdByVariableName, _queuedExecutionScheduler, AppContentKey)
        {
            IsDiagnosticQueuedExecution = true
        };

        var telemetryParentContext = await _execution.ExecutionContext.Telemetry.GetExecutionStarterContext(ExecutionId);
        var telemetrySpan = _execution.ExecutionContext.Telemetry.CreateStartSubExecutionSpan(_execution.ExecutionContext, telemetryParentContext);
        try
        {
            // The child's ExecutionId is stored against the span before the child is registered.
            await telemetrySpan.StoreExecution(job.ExecutionId);

            // The child is registered first, then the parent's state is saved.
            await _jobStateContainer.PutDiagnosticQueuedExecutionJob(job);
            await SaveState();
        }
        finally
        {
            // The span may be synchronously or asynchronously disposable and is disposed in
            // finally, on success or failure. A span implementing both interfaces matches the
            // IDisposable case first.
            switch (telemetrySpan)
            {
                case IDisposable d:
                    d.Dispose();
                    break;
                case IAsyncDisposable d:
                    await d.DisposeAsync();
                    break;
            }
        }
    }

    /// <summary>
    /// Same registration sequence as the diagnostic child, but with the given title and icon, an
    /// empty preload map and no diagnostic flag. The job is returned only after it is registered
    /// and the parent state is saved.
    /// </summary>
    public async Task<Job> CreateSubWorkflowJob(UserWorkflowExecution execution, string title, IMaybe<string> icon)
    {
        var job = new Job(title, execution, _jobStateContainer, _queuedExecutionStorageManager, MaybeExtensions.ToSome(this), icon, ImmutableDictionary<string, PreloadResourceId>.Empty,
            _queuedExecutionScheduler, AppContentKey);

        var telemetryParentContext = await _execution.ExecutionContext.Telemetry.GetExecutionStarterContext(ExecutionId);
        var telemetrySpan = _execution.ExecutionContext.Telemetry.CreateStartSubExecutionSpan(_execution.ExecutionContext, telemetryParentContext);
        try
        {
            await telemetrySpan.StoreExecution(job.ExecutionId);

            await _jobStateContainer.PutSubJob(job);
            await SaveState();
            return job;
        }
        finally
        {
            switch (telemetrySpan)
            {
                case IDisposable d:
                    d.Dispose();
                    break;
                case IAsyncDisposable d:
                    await d.DisposeAsync();
                    break;
            }
        }
    }

    public IWorkflowSupplier CreateEmbeddedWorkflowSupplier()
    {
        // With a non-empty trail, the workflow of the last step instance is used; otherwise the
        // execution's root workflow is used.
        var currentWorkflow = _execution.Trail.Count > 0 ? _execution.State.LastStepInstance.Step.Workflow : _execution.Workflow;
        return new EmbeddedWorkflowSupplier(currentWorkflow, _execution.ExecutionContext.WorkflowSupplier);
    }

    public IModuleVersionedSupplier GetModuleSupplier()
    {
        return _execution.ExecutionContext.ModuleSupplier;
    }

    public SubAppRunningJobState ToSubJobState()
    {
        // Sub-job snapshot. It throws ProgrammerSanityException when there is no parent, stores an
        // empty preload map, and stores a null icon when none is set.
        return new SubAppRunningJobState(
            this.AppName,
            this.ApplicationId,
            this.ApplicationVersion,
            this._execution.ExecutionContext.PackageId,
            this.ExecutionId,
            ImmutableDictionary<string, PreloadResourceId>.Empty,
            ParentJob.Match(job => job.ExecutionId, () => throw new ProgrammerSanityException("Does not have a parent")),
            PreventUserGoBack,
            PreventUserToPause,
            SubWorkflowIcon.TryGetValue(out var subWorkflowIcon) ? subWorkflowIcon : null
        );
    }

    public LocalRunningJobState ToLocalJobState()
    {
        // Top-level snapshot with no parent id. Unlike the other two snapshots, it carries
        // component versions, the content key, modules and module providers.
        return new LocalRunningJobState(
            this.AppName,
            this.ApplicationId,
            this.ApplicationVersion,
            this._execution.ExecutionContext.PackageId,
            this._execution.ExecutionContext.ComponentVersions,
            this.ExecutionId,
            this.PreloadResourceIdByVariableName.ToImmutableDictionary(),
            PreventUserGoBack,
            PreventUserToPause,
            AppContentKey,
            this._execution.Workflow.Modules,
            this._execution.Workflow.ModuleProviders
        );
    }

    public DiagnosticQueuedExecutionJobState ToDiagnosticQueuedExecutionJobState()
    {
        // Diagnostic child snapshot. It keeps the preload map and throws ProgrammerSanityException
        // when there is no parent.
        return new DiagnosticQueuedExecutionJobState(
            this.AppName,
            this.ApplicationId,
            this.ApplicationVersion,
            this._execution.ExecutionContext.PackageId,
            this.ExecutionId,
            this.PreloadResourceIdByVariableName.ToImmutableDictionary(),
            ParentJob.Match(job => job.ExecutionId, () => throw new ProgrammerSanityException("Does not have a parent")),
            PreventUserGoBack,
            PreventUserToPause
        );
    }

    public void SetBreakpoints(List<Guid> breakpoints)
    {
        // Breakpoint ids are passed unchanged to the execution.
        _execution.SetBreakpoints(breakpoints);
    }
}
