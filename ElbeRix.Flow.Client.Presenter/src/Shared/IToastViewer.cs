namespace ElbeRix.Flow.Client.Presenter.Shared;

/// <summary>
/// Shows a short message that goes away by itself.
/// </summary>
public interface IToastViewer
{
    void ShowToastMessage(string title, string? text, bool isLongDuration, bool isError);
}
