using Client.Glossary;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Home.Inboxes;

/// <summary>
/// One task of an inbox as the list shows it.
/// </summary>
public record InboxTask(
    string Title,
    string Description,
    string ColorCode,
    bool IsPaused,
    bool IsImportant,
    DateTime Date,
    string WorkflowName,
    AppVersionReference InboxAppReference);

/// <summary>
/// A heading between the tasks of a grouped inbox list.
/// </summary>
public record InboxCategory(string Text);

public enum InboxSortMode
{
    Default,
    DateDescending,
    DateAscending,
    Priority,
    Date,
    Workflow
}

/// <summary>
/// What the user chose to see of an inbox: order, search text and day.
/// </summary>
public record InboxViewState(InboxSortMode SortMode, IMaybe<string> Search, IMaybe<DateTime> ForDate);

/// <summary>
/// The inbox view state saved from the last visit.
/// </summary>
public interface IInboxSavedStateProvider
{
    InboxViewState Get();
}

/// <summary>
/// Which calendar days have tasks.
/// </summary>
public interface ITaskCalendarInfo
{
    bool HasContentOnDate(DateTime date);
}

/// <summary>
/// Which inbox is opened: that of one app.
/// </summary>
public record InboxTransition(AppId AppId);
