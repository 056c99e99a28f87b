/*
 * Queues task generation per inbox app version, removes queued items, reports whether generation
 * is ongoing, and takes the handler called on completion.
 */
using Client.Glossary;

namespace Client.Core.Inbox;

public interface IInboxTaskGenerator
{
    Task QueueGeneration(AppVersionReference inboxAppReference, bool ignoreExpiredIfAllowed);
    Task RemoveFromQueue(HashSet<AppVersionReference> itemsToRemove);
    bool IsGenerationOngoing(AppVersionReference inboxAppReference);
    void SetTaskGenerationCompletionHandler(ITaskGenerationCompletionHandler handler);
}
