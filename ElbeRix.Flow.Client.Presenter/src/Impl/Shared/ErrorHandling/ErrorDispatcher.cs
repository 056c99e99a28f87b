using Client.Core.Failures;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;

/// <summary>
/// Sorts a failure by its consequence: a session the server no longer accepts ends in a log-out,
/// every other failure in its message.
/// </summary>
public class ErrorDispatcher(
    IConsequenceHandler<ErrorMessageConsequence> errorMessageHandler,
    IConsequenceHandler<LoggedOutConsequence> loggedOutHandler) : IErrorDispatcher
{
    public void Dispatch(Exception exception)
    {
        var details = exception.InnerException.ToMaybe().Select(failure => failure.ToFailureDetailsText());
        if (IsSessionExpired(exception))
            loggedOutHandler.Handle(new LoggedOutConsequence(exception.Message));
        else
            errorMessageHandler.Handle(new ErrorMessageConsequence(exception.Message, details));
    }

    private static bool IsSessionExpired(Exception? exception)
    {
        for (; exception is not null; exception = exception.InnerException)
            if (exception is OperationFailedException or RemoteCallFailedException
                && OperationFailure.From(exception, OperationContext.Unknown.Instance).FailureReason is FailureReason.Known { Kind: KnownReasonKind.SessionExpired })
                return true;
        return false;
    }
}

public interface IConsequenceHandler<in T>
{
    void Handle(T consequence);
}

public record ErrorMessageConsequence(string Message, IMaybe<string> Details);

/// <summary>
/// The server no longer accepts the session: the user is told so and signed out.
/// </summary>
public record LoggedOutConsequence(string Message);

public class ErrorMessageConsequenceHandler(IDialogViewer dialogViewer) : IConsequenceHandler<ErrorMessageConsequence>
{
    public void Handle(ErrorMessageConsequence consequence) =>
        dialogViewer.ShowMessageDialog(consequence.Message, consequence.Details, Actually.No<IStartableCommand>());
}

/// <summary>
/// Shows the message, then logs out once the user has read it.
/// </summary>
public class LoggedOutConsequenceHandler(IDialogViewer dialogViewer, IStartableCommand logOut) : IConsequenceHandler<LoggedOutConsequence>
{
    public void Handle(LoggedOutConsequence consequence) =>
        dialogViewer.ShowMessageDialog(consequence.Message, Actually.No<string>(), logOut.ToSome());
}

/// <summary>
/// Lets a consequence pass without effect, where it cannot arise or needs nothing done.
/// </summary>
public class NullConsequenceHandler<T> : IConsequenceHandler<T>
{
    public void Handle(T consequence)
    {
    }
}
