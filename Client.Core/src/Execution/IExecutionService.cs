/*
 * Prepares app, inbox-task and component executions, rebuilds a paused execution from a local
 * running job, runs or creates machine workflow executions, and creates inbox tasks from an inbox
 * app reference.
 */
using Client.Core.Execution;
using Client.Core.Inbox;
using Client.Glossary;
using Engine.Scripting2.Runtime;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Framework.Util;

namespace Client.Core;

public interface IExecutionService
{
    ValueTask<PreparedExecution> PrepareAppExecution(AppId appId, IMaybe<AppVersion> appVersion, IMaybe<IEnvironment<Value>> environment, bool shouldLog, bool ignoreExpiredIfAllowed, IReadonlyTreasurer? readonlyTreasurer = null);
    ValueTask<PreparedExecution> PrepareInboxTaskExecution(AppVersionReference inboxAppReference, string key, bool ignoreExpiredIfAllowed);
    ValueTask<PreparedExecution> PrepareComponentExecution(ApplicationPackageId packageId, AppId appId, AppContentKey contentKey, IMaybe<IEnvironment<Value>> environment, Dictionary<AppId, AppVersion> componentVersions);
    ValueTask<PausedExecution> GetPausedExecution(LocalRunningJobState localJob);
    /// <summary>
    /// The run result is nullable, so callers must handle a null result.
    /// </summary>
    Task<MachineWorkflowExecution.RunResult?> ExecuteMachineWorkflowExecutionWithResult(ApplicationPackageId packageId, Dictionary<AppId, AppVersion> componentVersions, Workflow workflow, ITreasurer? treasurer, CancellationToken cancellationToken);
    /// <summary>
    /// Starts a machine workflow at a given step, with its initial environment, component versions,
    /// preload resource ids by variable name and the originating execution's id.
    /// </summary>
    Task<IMachineWorkflowExecution> CreateMachineWorkflowExecutionFromStep(AppId appId, AppVersion appVersion, AppContentKey appContentKey, StepId stepId, ExecutionId executionId, IEnvironment<Value> initialEnvironment, IReadOnlyDictionary<AppId, AppVersion> componentVersions, IReadOnlyDictionary<string, PreloadResourceId> preloadResourceIdByVariableName, ITreasurer? treasurer, ExecutionId originatingExecutionId);
    /// <summary>
    /// Cancellable; yields the tasks as a read-only list.
    /// </summary>
    Task<IReadOnlyList<InboxTask>> CreateInboxTasks(AppVersionReference inboxAppReference, bool ignoreExpiredIfAllowed, CancellationToken cancellationToken);
}
