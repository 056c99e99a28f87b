namespace ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;

/// <summary>
/// Hands a failure to the handler of its consequence.
/// </summary>
public interface IErrorDispatcher;

/// <summary>
/// Runs work and catches what it throws.
/// </summary>
public interface IExceptionCatcher;
