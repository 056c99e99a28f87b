/*
 * Recovers the reason and details an exception carries. Remote call and operation failures pass
 * theirs through, and any other exception becomes an Unexpected reason with its own details text.
 */
namespace Client.Core.Failures;

public static partial class WorkflowFailureExtensions
{
    private static FailureReason ToCarriedReason(this Exception exception) => exception switch
    {
        RemoteCallFailedException remoteCallFailedException => remoteCallFailedException.Reason,
        OperationFailedException operationFailedException => operationFailedException.OperationFailure.FailureReason,
        _ => new FailureReason.Unexpected(exception),
    };

    /// <summary>
    /// Its cases match ToCarriedReason, so the reason and the details describe the same exception.
    /// </summary>
    private static string ToCarriedDetails(this Exception exception) => exception switch
    {
        RemoteCallFailedException remoteCallFailedException => remoteCallFailedException.Details,
        OperationFailedException operationFailedException => operationFailedException.OperationFailure.Details,
        _ => exception.ToFailureDetailsText(),
    };
}
