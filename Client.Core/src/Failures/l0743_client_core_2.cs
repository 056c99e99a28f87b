/*
 * Defines OperationFailure, which pairs a context, a reason and details, and
 * OperationFailedException, which carries one through exception handling.
 */
using System.Text.Json;
using Client.Core.Contract;

namespace Client.Core.Failures;

public sealed record OperationFailure(
    OperationContext OperationContext,
    FailureReason FailureReason,
    string Details)
{
    /// <summary>
    /// An existing operation failure keeps its own context, and a remote call failure takes the
    /// fallback context. Anything else becomes Unexpected under the fallback.
    /// </summary>
    public static OperationFailure From(Exception exception, OperationContext fallback) => exception switch
    {
        OperationFailedException operationFailedException => operationFailedException.OperationFailure,
        RemoteCallFailedException remoteCallFailedException => remoteCallFailedException.For(fallback),
        _ => new OperationFailure(
            fallback,
            new FailureReason.Unexpected(exception),
            exception.ToFailureDetailsText()),
    };

    public static OperationFailure From(Exception exception, OperationKind fallbackKind) =>
        From(exception, new OperationContext.Named(fallbackKind));
}

public sealed class OperationFailedException : Exception
{
    /// <summary>
    /// The message is the details, and only an Unexpected reason supplies its exception as the
    /// inner exception.
    /// </summary>
    public OperationFailedException(OperationFailure operationFailure)
        : base(
            operationFailure.Details,
            (operationFailure.FailureReason as FailureReason.Unexpected)?.Exception)
    {
        OperationFailure = operationFailure;
    }

    public OperationFailure OperationFailure { get; }
}
