/*
 * A closed set of ways to say which operation failed: a named kind, a workflow step, an
 * unrecognized stored kind, or unknown.
 */
using System.Collections.Concurrent;

namespace Client.Core.Failures;

public abstract record OperationContext
{
    /// <summary>
    /// The private constructor keeps the nested records as the only subtypes.
    /// </summary>
    private OperationContext()
    {
    }

    public sealed record Named(OperationKind Kind) : OperationContext;

    public sealed record WorkflowStep(string StepName) : OperationContext;

    public sealed record Unrecognized(string StoredKind) : OperationContext;

    public sealed record Unknown : OperationContext
    {
        public static readonly Unknown Instance = new();
    }
}
