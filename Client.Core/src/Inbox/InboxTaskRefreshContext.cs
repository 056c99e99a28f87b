namespace Client.Core.Inbox;

/// <summary>
/// Why inbox tasks are refreshed; it decides how old the tasks may be.
/// </summary>
public enum InboxTaskRefreshContext
{
    ShowPreview,
    OpenedInbox,
    ManualRefresh,
    TaskCompleted,
    NewPreloadData,
}
