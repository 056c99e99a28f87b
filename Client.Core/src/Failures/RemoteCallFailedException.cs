/*
 * An exception that carries a failure reason and detail text from a remote call. For turns it into
 * an OperationFailure once the caller knows which operation the call belonged to.
 */
namespace Client.Core.Failures;

public sealed partial class RemoteCallFailedException : Exception
{
    /// <summary>
    /// Shorthand that wraps a plain reason kind in FailureReason.Known.
    /// </summary>
    public RemoteCallFailedException(
        KnownReasonKind kind,
        string details,
        Exception? innerException = null)
        : this(new FailureReason.Known(kind), details, innerException)
    {
    }

    public RemoteCallFailedException(FailureReason reason, string details, Exception? innerException = null)
        : base(CreateMessage(reason, details), innerException)
    {
        Reason = reason;
        Details = details;
    }

    public FailureReason Reason { get; }

    public string Details { get; }

    public OperationFailure For(OperationContext operationContext) => new(
        operationContext,
        Reason,
        Details);

    public OperationFailure For(OperationKind kind) => For(new OperationContext.Named(kind));

    /// <summary>
    /// The message is the reason's string form, a colon, and then the details.
    /// </summary>
    private static string CreateMessage(FailureReason reason, string details) =>
        $"{reason}: {details}";
}
