/*
 * Gives job state in two views: stored and in memory.
 */
namespace Client.Core.Execution;

public interface IJobStateReader
{
    JobStates GetStorageState();
    MemoryJobStates GetMemoryState();
}
