/*
 * Binds one inbox to its enrolled view through presenter actions. Every content read goes through
 * Update, which takes the semaphore, asks the querist for content and shows it, so reads started
 * by querist changes and by OnStarted never overlap. OnStarted shows the first content with the
 * saved view state and the expiry flag, then refreshes; OnReload refreshes at the user's request
 * and then checks expiry again. Starting a task goes through the launcher, and the view moves to
 * the execution view only when that start came back.
 */
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.Impl.Launch;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;
using InboxTask = ElbeRix.Flow.Client.Presenter.Home.Inboxes.InboxTask;

namespace ElbeRix.Flow.Client.Presenter.Impl.Home;

/// <summary>
/// An inbox's view: its tasks as they are made (the view sorts and filters them by the view state kept
/// from the last visit), whether its preloaded data expired, the reload, and starting a task.
/// </summary>
public class InboxViewPresenter : IInboxViewPresenter
{
    private readonly IInboxQuerist _querist;
    private readonly EnrolledView<IInboxView> _view;
    /// <summary>
    /// Count one and maximum one: the change-driven update and OnStarted share it, so only one
    /// content read and show runs at a time.
    /// </summary>
    private readonly SemaphoreSlim _updating = new(1, 1);

    public InboxViewPresenter(
        IExecutionStarterState executionStarterState,
        IInboxQuerist querist,
        IInboxMutator mutator,
        ApplicationLauncher launcher,
        ITranslatedStringsResolver translatedStringsResolver,
        SettingsInboxStateMemory inboxStateMemory,
        IDialogViewer dialogViewer,
        IMaybe<IDiagnosticConnectionHandler> diagnosticConnectionHandler,
        IExecutionRunState executionRunState,
        IUIThreadRunner uiThreadRunner,
        BannerSupports bannerSupports,
        TimeProvider timeProvider,
        PresenterActionFactory presenterActionFactory)
    {
        _querist = querist;
        _view = new EnrolledView<IInboxView>(uiThreadRunner);
        var errorDispatcher = new ErrorDispatcher(new ErrorMessageConsequenceHandler(dialogViewer), new NullConsequenceHandler<LoggedOutConsequence>());
        // Given to OnStartItem, so the view's launching state shows busy while a task start runs.
        var launching = _view.LoadMask((view, busy) => view.UpdateLaunchingTaskState(busy));
        var dates = new DateStringFormatter(new SingleTranslationResolver<IDateTimeStrings>(translatedStringsResolver, false), timeProvider);
        // The sorter's day headings are the friendly month-and-date string of each day.
        var sorter = new InboxSorter(day => dates.ToFriendlyMonthAndDateString(new DateTimeOffset(day)));
        // Reads all content again on each change; the calendar is built from the same task list
        // the view gets.
        var update = presenterActionFactory.Create(() => Update(content => view => view.UpdateState(content.Tasks,
            new TaskCalendar(content.Tasks), Failure(content, translatedStringsResolver), content.IsLoading)));
        // Start, not ExecuteAsync: the change callback does not wait for the update to finish.
        querist.SubscribeToChanges(update.Start);

        OnInitialize = presenterActionFactory.Create(() =>
        {
            var (title, icon) = querist.GetInbox();
            return _view.Show(view => view.Initialize(title, icon));
        });
        OnStarted = presenterActionFactory.Create<bool>(async _ =>
        {
            var expired = await querist.HasExpiredData();
            await Update(content => view => view.Started(inboxStateMemory, sorter, content.Tasks, new TaskCalendar(content.Tasks),
                Failure(content, translatedStringsResolver), expired, content.IsLoading));
            // Comes after the first content is shown, so the view does not wait on the refresh;
            // byUser: false marks it as not asked for by the user.
            await mutator.Refresh(byUser: false);
        });
        OnReload = presenterActionFactory.Create(async () =>
        {
            await mutator.Refresh(byUser: true);
            // Read after the refresh, so the shown status reflects the refreshed data.
            var expired = await querist.HasExpiredData();
            await _view.Show(view => view.UpdateExpiredDataStatus(expired));
        });
        OnQuit = presenterActionFactory.Create(() => _view.Show(view => view.CloseInbox()));
        OnStartItem = presenterActionFactory.Create<InboxTask>(launching, errorDispatcher, async task =>
        {
            var reference = querist.GetTransition().Reference;
            // On failure the launcher has already dispatched the error and returns none, so the
            // view does not move.
            var started = await launcher.StartTask(reference, await querist.GetTask(task.Key));
            await _view.Show(view => started.IfSome(startInfo => view.TransitionToExecutionView(reference, startInfo.ExecutionId)));
        });
        OnChangeViewState = presenterActionFactory.Create<InboxViewState>(state =>
        {
            inboxStateMemory.Save(state);
            return Task.CompletedTask;
        });
    }

    public PresenterAction OnInitialize { get; }
    public PresenterAction<bool> OnStarted { get; }
    public PresenterAction OnReload { get; }
    public PresenterAction OnQuit { get; }
    public PresenterAction<InboxTask> OnStartItem { get; }
    public PresenterAction<InboxViewState> OnChangeViewState { get; }

    public Unenroller Enrol(IInboxView view) => _view.Enrol(view, _ => { });

    /// <summary>
    /// One update at a time, so the view ends with the tasks the last one read.
    /// </summary>
    private async Task Update(Func<InboxContent, Action<IInboxView>> show)
    {
        // Example: two changes arrive quickly; the second waits here until the first has shown its
        // content, then reads again, so the view ends on the newer read.
        await _updating.WaitAsync();
        try
        {
            var content = await _querist.GetContent();
            await _view.Show(show(content));
        }
        finally
        {
            _updating.Release();
        }
    }

    /// <summary>
    /// None unless the content failed; then it is the translated inbox load failure text.
    /// </summary>
    private static IMaybe<string> Failure(InboxContent content, ITranslatedStringsResolver translatedStringsResolver) =>
        Actually.If(content.Failed).Then(() => translatedStringsResolver.Resolve<IHomeViewStrings>().InboxFailLoad);

    /// <summary>
    /// The days that have tasks.
    /// </summary>
    private sealed class TaskCalendar(IReadOnlyList<InboxTask> tasks) : ITaskCalendarInfo
    {
        /// <summary>
        /// Only the date parts compare, so a task late in a day matches any time of that same day.
        /// </summary>
        public bool HasContentOnDate(DateTime date) => tasks.Any(task => task.Date.Date == date.Date);
    }
}
