/*
 * Receives the inbox status update events that the inbox service's subscribers are given.
 */
namespace Client.Core.Inbox;

public interface IInboxTaskUpdatesListener
{
    void OnInboxStatusUpdated(InboxStatusUpdateEvent updateEvent);
}
