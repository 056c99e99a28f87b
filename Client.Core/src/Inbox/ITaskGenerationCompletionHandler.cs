/*
 * Handles, asynchronously, the event raised when inbox task generation completes.
 */
namespace Client.Core.Inbox;

public interface ITaskGenerationCompletionHandler
{
    Task OnTaskGenerationCompleted(TaskGenerationCompletedEvent completedEvent);
}
