using Client.Glossary;
using ElbeRix.Framework.Storage;

namespace ElbeRix.Flow.Engine.Context;

/// <summary>
/// Where an execution saves its state: the entry <see cref="StateEntryKey"/> of <see cref="StateStorage"/>.
/// Sub-executions get storages of their own.
/// </summary>
public interface IExecutionStateStorage
{
    string StateEntryKey { get; }
    IPersistentStorage StateStorage { get; }
    ExecutionId GetUniqueSubTaskExecutionIdentity();
    IExecutionStateStorage CreateSubtaskStorage(ExecutionId executionId);
}
