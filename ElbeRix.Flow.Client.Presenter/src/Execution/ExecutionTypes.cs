namespace ElbeRix.Flow.Client.Presenter.Execution;

/// <summary>
/// A checkpoint reached by a run, shown to the user as a short notice.
/// </summary>
public class CheckpointInformationEventArgs(string title, string text) : EventArgs
{
    public string Title { get; } = title;
    public string Text { get; } = text;
}
