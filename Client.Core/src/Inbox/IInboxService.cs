/*
 * Inbox contract per inbox app version: refreshes tasks for a refresh context, optionally ignoring
 * expired data where allowed, returns the current status, and adds or removes listeners for status
 * updates.
 */
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core.Inbox;

public interface IInboxService
{
    Task RefreshInboxTasks(AppVersionReference inboxAppReference, InboxTaskRefreshContext context, bool ignoreExpiredIfAllowed);
    Task<InboxStatusUpdateEvent> GetCurrentInboxStatus(AppVersionReference inboxAppReference);
    void SubscribeToInboxTaskChanges(IInboxTaskUpdatesListener listener);
    void UnsubscribeToInboxTaskChanges(IInboxTaskUpdatesListener listener);
}
