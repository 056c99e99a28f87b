using Client.Core.Failures;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;

namespace ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;

/// <summary>
/// Turns a failure into the message the user is shown, in the current language, keeping the
/// failure as the message's inner exception.
/// </summary>
public class FailureMessageFactory(ITranslatedStringsResolver translatedStringsResolver)
{
    public FailureMessageException Create(Exception exception) =>
        exception as FailureMessageException ?? new FailureMessageException(Text(exception), exception);

    /// <summary>
    /// The work, what it throws put into words for the user.
    /// </summary>
    public async Task<T> Worded<T>(Func<Task<T>> work)
    {
        try
        {
            return await work();
        }
        catch (Exception exception)
        {
            throw Create(exception);
        }
    }

    public Task Worded(Func<Task> work) => Worded(async () =>
    {
        await work();
        return true;
    });

    private string Text(Exception exception)
    {
        var strings = translatedStringsResolver.Resolve<IFailureStrings>();
        return OperationFailure.From(exception, OperationContext.Unknown.Instance).FailureReason switch
        {
            FailureReason.Known known => known.Kind switch
            {
                KnownReasonKind.SessionExpired => strings.SessionExpired,
                KnownReasonKind.SignInCancelled or KnownReasonKind.Cancelled => strings.Cancelled,
                KnownReasonKind.Offline or KnownReasonKind.ServerUnreachable or KnownReasonKind.ConnectionInterrupted
                    or KnownReasonKind.HostNotFound or KnownReasonKind.ConnectivityTimeout => strings.Offline,
                KnownReasonKind.Timeout => strings.Timeout,
                KnownReasonKind.NotFound => strings.NotFound,
                KnownReasonKind.AccessDenied => strings.AccessDenied,
                KnownReasonKind.ClientUpdateRequired => strings.ClientUpdateRequired,
                _ => strings.ServerError,
            },
            FailureReason.ServerReported reported => reported.Errors.ToDisplayText(),
            FailureReason.ConnectorReported reported => reported.Errors.ToDisplayText(),
            FailureReason.AppDesignFailed failed => failed.Description,
            FailureReason.AssertionFailed failed => failed.Message,
            _ => strings.Unexpected,
        };
    }
}

/// <summary>
/// A failure put into words for the user; the failure itself is the inner exception.
/// </summary>
public sealed class FailureMessageException(string message, Exception? failure = null) : Exception(message, failure);
