using ElbeRix.Framework.Util;

namespace Client.Core.Execution;

public static class JobExtensions
{
    /// <summary>
    /// The id of the execution a sub-workflow's job belongs to in the end: its root job's (for a root job, its own).
    /// </summary>
    public static Guid RootJobId(this Job job)
    {
        var root = job;
        while (root.ParentJob.TryGetValue(out var parent))
            root = parent;
        return root.ExecutionId.Value;
    }
}
