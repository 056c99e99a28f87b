namespace ElbeRix.Flow.Client.Presenter.Execution.Controls;

/// <summary>
/// One control of a user step, handed to the mapper method for its kind.
/// </summary>
public interface IControlSelector
{
    T Select<T>(IControlMapper<T> mapper);
}
