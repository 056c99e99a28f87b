/*
 * Backs the inbox screen, which shows tasks sorted, searched and filtered by day, and passes user
 * actions to the inbox presenter; the presenter sends data back through the IInboxView methods.
 * Initialize stores the title and icon and starts the presenter's OnStarted. The presenter answers
 * with Started, which restores the saved view state, builds Items and gives the sorter to
 * _updates. Later changes (UpdateState, UpdateExpiredDataStatus, ChangeViewState) run as actions
 * on _updates and rebuild Items from the stored task list. View-state fields are written straight
 * to their backing fields, followed by one all-properties notification.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Framework.Util;

namespace Client.ViewModels;

public class InboxViewModel : ViewPresenterModel<IInboxView, IInboxViewPresenter>, IInboxView
{
    private readonly IInboxViewPresenter _presenter;
    private InboxSortMode _sortMode;
    private DateTime _selectDay;
    private bool _showCalendar;
    /// <summary>
    /// Queue for work that needs the InboxSorter; Started hands it the sorter through Initialize,
    /// and each Run action receives a sorter as its argument.
    /// </summary>
    private readonly DeferredActions<InboxSorter> _updates = new();

    /// <summary>
    /// Last task list from the presenter, kept so ChangeViewState can re-sort and re-filter without
    /// fetching the tasks again.
    /// </summary>
    private IReadOnlyList<InboxTask> _tasks = [];
    private string _searchText = string.Empty;

    public IReadOnlyCollection<InboxItemViewModel> Items { get; private set; } = Array.Empty<InboxItemViewModel>();

    /// <summary>
    /// Stays true until Started or UpdateState passes in the loading flag.
    /// </summary>
    public bool IsRefreshingTasks { get; private set; } = true;
    public IMaybe<string> ErrorMessage { get; private set; } = Actually.No<string>();

    /// <summary>
    /// The base receives a callback that starts the presenter's OnInitialize; the presenter is also
    /// kept in _presenter for the calls below.
    /// </summary>
    public InboxViewModel(IInboxViewPresenter presenter) : base(presenter, () => presenter.OnInitialize.Start())
    {
        _presenter = presenter;
    }

    public string? InboxTitle { get; private set; }
    public string? InboxIcon { get; private set; }
    public IInboxSavedStateProvider? StateProvider { get; private set; }
    public ITaskCalendarInfo? CalenderInfo { get; private set; }
    public bool HasExpiredData { get; private set; }

    /// <summary>
    /// This setter, like those of SelectDay, SearchText and ShowCalendar, only stores the value and
    /// notifies when it differs; Items is not rebuilt until ChangeViewState runs.
    /// </summary>
    public InboxSortMode SortMode
    {
        get => _sortMode;
        set
        {
            if (_sortMode == value)
            {
                return;
            }

            _sortMode = value;
            RaisePropertyChanged(nameof(SortMode));
        }
    }

    public DateTime SelectDay
    {
        get => _selectDay;
        set
        {
            if (_selectDay == value)
            {
                return;
            }

            _selectDay = value;
            RaisePropertyChanged(nameof(SelectDay));
        }
    }

    public string SearchText
    {
        get => _searchText;
        set
        {
            if (_searchText == value)
            {
                return;
            }

            _searchText = value;
            RaisePropertyChanged(nameof(SearchText));
        }
    }

    public bool ShowCalendar
    {
        get => _showCalendar;
        set
        {
            if (_showCalendar == value)
            {
                return;
            }

            _showCalendar = value;
            RaisePropertyChanged(nameof(ShowCalendar));
        }
    }

    public event EventHandler? ClosedInbox;

    public event EventHandler? OnStarted;

    public event EventHandler? TransitionedToLogin;

    public event EventHandler<TransitionedToExecutionViewEventArgs>? TransitionedToExecution;

    public void ChangeViewState() => OnViewStateCommand();

    public void Reload()
    {
        _presenter.OnReload.Start();
    }

    public void Quit()
    {
        _presenter.OnQuit.Start();
    }

    public void Initialize(string inboxTitle, string icon)
    {
        InboxTitle = inboxTitle;
        InboxIcon = icon;
        // An empty property name refreshes every binding, including the new title and icon.
        RaisePropertyChanged(string.Empty);
        _presenter.OnStarted.Start(true);
    }

    public void Started(
        IInboxSavedStateProvider viewStateProvider,
        InboxSorter inboxSorter,
        IReadOnlyList<InboxTask> tasks,
        ITaskCalendarInfo taskCalendarInfo,
        IMaybe<string> errorMessage,
        bool hasExpiredData,
        bool isLoading)
    {
        var stateProvider = viewStateProvider.Get();

        _tasks = tasks;
        StateProvider = viewStateProvider;
        CalenderInfo = taskCalendarInfo;
        // The saved state is applied before sorting so that the first list already uses the stored
        // sort mode, search and day.
        ApplyViewState(stateProvider);

        ErrorMessage = errorMessage;
        HasExpiredData = hasExpiredData;

        // SelectedDay is none while the calendar is hidden, so the day filter only applies when
        // the calendar is shown.
        Items = CreateItemViews([.. inboxSorter.GetItems(_tasks, SortMode, SearchText, SelectedDay)]);
        IsRefreshingTasks = isLoading;
        _updates.Initialize(inboxSorter);
        // All fields are set before the single notification, and OnStarted fires last, so its
        // handlers see a fully populated model.
        RaisePropertyChanged(string.Empty);

        OnStarted?.Invoke(this, EventArgs.Empty);
    }

    public void UpdateExpiredDataStatus(bool hasExpiredData)
    {
        // Only HasExpiredData is notified, because nothing else changes.
        _updates.Run(_ =>
        {
            HasExpiredData = hasExpiredData;
            RaisePropertyChanged(nameof(HasExpiredData));
        });
    }

    public void UpdateState(IReadOnlyList<InboxTask> tasks, ITaskCalendarInfo taskCalendarInfo, IMaybe<string> errorMessage, bool isLoading)
    {
        _updates.Run(sorter =>
        {
            _tasks = tasks;
            // _tasks is replaced so that later view-state changes re-sort this list, not the
            // previous one.
            Items = CreateItemViews([.. sorter.GetItems(tasks, SortMode, SearchText, SelectedDay)]);
            CalenderInfo = taskCalendarInfo;
            ErrorMessage = errorMessage;
            IsRefreshingTasks = isLoading;
            RaisePropertyChanged(string.Empty);
        });
    }

    /// <summary>
    /// Some only while the calendar is shown, and an unset day (default DateTime) means today.
    /// Example: ShowCalendar true with SelectDay default gives Some(DateTime.Today); ShowCalendar
    /// false gives none whatever the day.
    /// </summary>
    private IMaybe<DateTime> SelectedDay => Actually.If(ShowCalendar).Then(() => SelectDay == default ? DateTime.Today : SelectDay!);

    /// <summary>
    /// None for a null or empty search, so the view state sent to the presenter carries no empty
    /// search string.
    /// </summary>
    public IMaybe<string> SearchedText => Actually.If(string.IsNullOrEmpty(SearchText) == false).Then(() => SearchText);

    private IReadOnlyCollection<InboxItemViewModel> CreateItemViews(IReadOnlyList<IEither<InboxTask, InboxCategory>> items)
    {
        // Each item gets a click callback bound to its own entry.
        var result = items.Select(i => new InboxItemViewModel(i, () => ItemClicked(i))).ToList();
        return result;
    }

    private void OnViewStateCommand()
    {
        // The state is captured from the current properties before the action runs. Round-trip
        // example: with the calendar shown and no day picked, ForDate is today, so ApplyViewState
        // sets _selectDay to today; an empty search becomes none and then an empty string again.
        var viewState = new InboxViewState(SortMode, SearchedText, SelectedDay);
        _updates.Run((sorter) =>
        {
            ApplyViewState(viewState);

            Items = CreateItemViews([.. sorter.GetItems(_tasks, SortMode, SearchText, SelectedDay)]);

            // The presenter receives the same state that was just applied, after Items has been
            // rebuilt.
            _presenter.OnChangeViewState.Start(viewState);
            RaisePropertyChanged(string.Empty);
        });
    }

    /// <summary>
    /// Writes the backing fields and skips the setters and their notifications, so callers raise
    /// one all-properties notification afterwards. A ForDate of none hides the calendar and resets
    /// the day to default.
    /// </summary>
    private void ApplyViewState(InboxViewState viewState)
    {
        _sortMode = viewState.SortMode;
        _showCalendar = viewState.ForDate.IsSome();
        _selectDay = viewState.ForDate.Otherwise(default(DateTime));
        _searchText = viewState.Search.Otherwise(string.Empty);
    }

    private void ItemClicked(IEither<InboxTask, InboxCategory> item)
    {
        // Only tasks start anything; clicking a category does nothing here.
        item.Switch(t => _presenter.OnStartItem.Start(t), i => { });
    }

    public void TransitionToLoginView()
    {
        TransitionedToLogin?.Invoke(this, EventArgs.Empty);
    }

    public void TransitionToExecutionView(AppVersionReference versionReference, ExecutionId executionId)
    {
        TransitionedToExecution?.Invoke(this, new TransitionedToExecutionViewEventArgs(executionId, versionReference));
    }

    public void CloseInbox()
    {
        ClosedInbox?.Invoke(this, EventArgs.Empty);
    }

    public void UpdateLaunchingTaskState(bool isLaunching)
    {
        SetLoadMaskBusyness(isLaunching);
    }
}
