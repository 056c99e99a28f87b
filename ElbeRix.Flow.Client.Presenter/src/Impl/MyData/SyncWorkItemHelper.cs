using Client.Core;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Services;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.MyData;

/// <summary>
/// Tells whether the open environment still has sync work: queued executions not yet sent to the
/// server (waiting, being sent or failed; not those completed or skipped). They are kept per
/// environment and sent only while it is open.
/// </summary>
public class SyncWorkItemHelper(QueuedExecutionService queuedExecutionService, IApplicationStateReader applicationStateReader)
{
    /// <summary>
    /// Whether opening the next environment (or signing out, with none) leaves sync work of the open
    /// one behind: an environment is open, it is not the next one, and it has unsynced work.
    /// </summary>
    public async Task<bool> LeavesUnsyncedWork(EnvironmentId? next = null)
    {
        var open = applicationStateReader.MatchClientState(
            () => Actually.No<CustomerEnvironment>(),
            _ => applicationStateReader.GetSessionStateReader().Bind(reader => reader.GetState()).Select(session => session.CustomerEnvironment));
        if (!open.TryGetValue(out var environment) || environment.Environment == next)
            return false;
        await foreach (var group in queuedExecutionService.GetAllQueuedExecutionGroups())
            if (group.QueuedExecutions.Any(execution => !SyncWorkStatuses.IsFinished(execution.Status)))
                return true;
        return false;
    }
}
