/*
 * Converts a workflow failure to an OperationFailure whose context is the name of the failing
 * step.
 */
using ElbeRix.Flow.Engine.Runtime;

namespace Client.Core.Failures;

public static partial class WorkflowFailureExtensions
{
    public static OperationFailure ToOperationFailure(this WorkflowFailure failure) => new(
        new OperationContext.WorkflowStep(failure.StepName),
        failure.ToReason(),
        failure.ToDetailsText());
}
