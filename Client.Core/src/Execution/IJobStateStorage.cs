/*
 * Reads, writes and clears stored job states; reading may find none.
 */
using ElbeRix.Framework.Util;

namespace Client.Core.Execution;

public interface IJobStateStorage
{
    Task<IMaybe<JobStates>> Read();
    Task Write(JobStates state);
    Task Clear();
}
