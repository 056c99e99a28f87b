using ElbeRix.Framework.Util;

namespace Client.Core.Execution;

public static class JobExtensions
{
    /// <summary>
    /// The execution id of the job that started this one's chain of sub-jobs (its own for a job without a parent).
    /// </summary>
    public static Guid RootJobId(this Job job) => job.ParentJob.Select(RootJobId).Otherwise(() => job.ExecutionId.Value);
}
