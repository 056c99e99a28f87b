namespace ElbeRix.Flow.Client.Presenter.Execution.Controls;

/// <summary>
/// How a user step's controls fall into rows at the current control width.
/// </summary>
public interface IControlLayout
{
    IEnumerable<IEnumerable<T>> InRows<T>(IReadOnlyList<T> controls);

    /// <summary>
    /// Whether the row at this index begins a new group of controls.
    /// </summary>
    bool IsNewGroup(int rowIndex);
}
