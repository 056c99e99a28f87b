namespace ElbeRix.Flow.Client.Presenter.Shared.Feedback;

/// <summary>
/// Tells the user of an event by sound or vibration.
/// </summary>
public interface IFeedbackService
{
    ValueTask Notify();
}
