namespace Client.Core.Failures;

public sealed partial class RemoteCallFailedException
{
    public RemoteCallFailedException(FailureReason reason, string details, Exception? innerException = null)
        : base(CreateMessage(reason, details), innerException)
    {
        Reason = reason;
        Details = details;
    }
}
