/*
 * Wraps a workflow failure, converted to an OperationFailure, in an OperationFailedException that
 * can be thrown.
 */
using ElbeRix.Flow.Engine.Runtime;

namespace Client.Core.Failures;

public static partial class WorkflowFailureExtensions
{
    public static OperationFailedException ToOperationFailedException(this WorkflowFailure failure) =>
        new(failure.ToOperationFailure());
}
