using System.Diagnostics.CodeAnalysis;
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Home.Inboxes;

/// <summary>
/// One task of an inbox as the list shows it, with the key that tells it from the inbox's others.
/// </summary>
public record InboxTask(
    string Title,
    string Description,
    string ColorCode,
    bool IsPaused,
    bool IsImportant,
    DateTime Date,
    string WorkflowName,
    AppVersionReference InboxAppReference,
    string Key);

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
/// Which inbox is opened, that of one app at a version, and whether it is opened in diagnostic mode.
/// </summary>
public record InboxTransition(AppVersionReference Reference, InboxTransitionContext Context)
{
    /// <summary>
    /// The transition that a page's query values name (the context as its number); none when an id is
    /// missing or the number is no context.
    /// </summary>
    public static bool TryCreateTransition(Guid? inboxId, Guid? inboxVersion, int context,
        [NotNullWhen(true)] out InboxTransition? transition)
    {
        transition = inboxId is { } id && inboxVersion is { } version && Enum.IsDefined((InboxTransitionContext)context)
            ? new InboxTransition(new AppVersionReference(new AppId(id), new AppVersion(version)), (InboxTransitionContext)context)
            : null;
        return transition != null;
    }
}

/// <summary>
/// How an inbox is opened: as usual, or from the designer in diagnostic mode.
/// </summary>
public enum InboxTransitionContext
{
    Default,
    DiagnosticMode
}
