using Client.Core;
using Client.Core.Inbox;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.Services;
using ElbeRix.Framework.Util;
using InboxTask = ElbeRix.Flow.Client.Presenter.Home.Inboxes.InboxTask;

namespace ElbeRix.Flow.Client.Presenter.Impl.Home;

public interface IInboxQuerist
{
    InboxTransition GetTransition();
    (string Title, string Icon) GetInbox();

    /// <summary>
    /// The inbox's tasks as the last change told of them (or as Client.Core holds them), whether they are
    /// being made, and whether making them failed.
    /// </summary>
    Task<InboxContent> GetContent();

    Task<bool> HasExpiredData();

    /// <summary>
    /// The task of the key as Client.Core holds it.
    /// </summary>
    Task<InboxTaskMetadata> GetTask(string key);

    void SubscribeToChanges(Action changed);
}

public interface IInboxMutator
{
    /// <summary>
    /// Asks for the inbox's tasks: anew when the user asked, else when those held are too old for an
    /// opened inbox.
    /// </summary>
    Task Refresh(bool byUser);
}

public sealed record InboxContent(IReadOnlyList<InboxTask> Tasks, bool IsLoading, bool Failed);

/// <summary>
/// One inbox (that of an app at a version) over Client.Core's inbox service.
/// </summary>
public class InboxBridge(InboxTransition inboxTransition, IInboxService inboxService, IApplicationStateReader applicationStateReader, IPreloadService preloadService)
    : IInboxQuerist, IInboxMutator, IInboxTaskUpdatesListener
{
    private IMaybe<InboxStatusUpdateEvent> _latest = Actually.No<InboxStatusUpdateEvent>();
    private Action _changed = () => { };

    public InboxTransition GetTransition() => inboxTransition;

    public (string Title, string Icon) GetInbox() => FindApp().Select(app => (app.Title, app.Icon)).Otherwise((string.Empty, string.Empty));

    public async Task<InboxContent> GetContent()
    {
        var status = await GetStatus();
        var (color, workflow) = FindApp().Select(app => (app.Color, app.Title)).Otherwise((string.Empty, string.Empty));
        IReadOnlyList<InboxTask> tasks = [.. Tasks(status).Select(task => new InboxTask(task.Title, task.Description, color, task.IsPaused,
            task.IsPriority, task.PlannedDate.LocalDateTime, workflow, inboxTransition.Reference, task.Key))];
        return new InboxContent(tasks, status is TasksGenerationInProgressEvent, status is TaskGenerationFailedEvent);
    }

    public async Task<bool> HasExpiredData() => await preloadService.IsAnyPreloadResourceExpiredForApp(inboxTransition.Reference);

    public async Task<InboxTaskMetadata> GetTask(string key) => Tasks(await GetStatus()).First(task => task.Key == key);

    public void SubscribeToChanges(Action changed)
    {
        _changed = changed;
        inboxService.UnsubscribeToInboxTaskChanges(this);
        inboxService.SubscribeToInboxTaskChanges(this);
    }

    public void OnInboxStatusUpdated(InboxStatusUpdateEvent updateEvent)
    {
        if (updateEvent.InboxAppReference != inboxTransition.Reference)
            return;
        _latest = updateEvent.ToSome();
        _changed();
    }

    public Task Refresh(bool byUser) => inboxService.RefreshInboxTasks(inboxTransition.Reference,
        byUser ? InboxTaskRefreshContext.ManualRefresh : InboxTaskRefreshContext.OpenedInbox, ignoreExpiredIfAllowed: false);

    private async Task<InboxStatusUpdateEvent> GetStatus() =>
        _latest.TryGetValue(out var latest) ? latest : await inboxService.GetCurrentInboxStatus(inboxTransition.Reference);

    private static IReadOnlyCollection<InboxTaskMetadata> Tasks(InboxStatusUpdateEvent status) => status switch
    {
        TasksUpdatedEvent updated => updated.NewTasks,
        TaskGenerationFailedEvent failed => failed.RunningTasks,
        _ => [],
    };

    private IMaybe<App> FindApp() => applicationStateReader.MatchClientState(() => Actually.No<App>(),
        client => client.GetState().FindAppWithVersion(inboxTransition.Reference).Select(found => found.app));
}
