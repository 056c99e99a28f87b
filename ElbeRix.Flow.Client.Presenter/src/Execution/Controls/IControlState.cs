namespace ElbeRix.Flow.Client.Presenter.Execution.Controls;

/// <summary>
/// An input control that can be told its value is in error, with the text to show.
/// </summary>
public interface IControlState
{
    void UpdateInputState(bool error, string text);
}
