/*
 * Maps each kind of workflow failure to the FailureReason and details text that ToOperationFailure
 * uses.
 */
using ElbeRix.Flow.Engine.Runtime;

namespace Client.Core.Failures;

public static partial class WorkflowFailureExtensions
{
    /// <summary>
    /// Connector failures reuse the reason of the exception they wrap. Unknown failure types become
    /// Unexpected, with a NotSupportedException that names the type.
    /// </summary>
    private static FailureReason ToReason(this WorkflowFailure failure) => failure switch
    {
        WorkflowDesignFailure designFailure => new FailureReason.AppDesignFailed(designFailure.Description),
        WorkflowAssertionFailure assertionFailure => new FailureReason.AssertionFailed(assertionFailure.Message),
        WorkflowConnectorFailure connectorFailure => connectorFailure.Exception.ToCarriedReason(),
        _ => new FailureReason.Unexpected(
            new NotSupportedException(
                $"Unknown workflow failure '{failure.GetType().Name}'.")),
    };

    /// <summary>
    /// For connector failures the details come from the wrapped exception. Otherwise TechnicalInfo
    /// is used when it is non-empty, and DisplayText when it is not.
    /// </summary>
    private static string ToDetailsText(this WorkflowFailure failure) => failure is WorkflowConnectorFailure connectorFailure
        ? connectorFailure.Exception.ToCarriedDetails()
        : failure.TechnicalInfo.Length > 0
            ? failure.TechnicalInfo
            : failure.DisplayText;
}
