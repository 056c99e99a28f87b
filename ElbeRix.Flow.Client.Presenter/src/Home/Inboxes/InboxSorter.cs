/*
 * Builds the inbox list as a sequence whose entries are each either a task or a heading.
 */
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Home.Inboxes;

/// <summary>
/// Filters an inbox's tasks by search text and day and puts them in the chosen order; the
/// Date and Workflow orders put a heading before each day or workflow.
/// </summary>
public class InboxSorter(Func<DateTime, string> dayTitle)
{
    public IEnumerable<IEither<InboxTask, InboxCategory>> GetItems(
        IReadOnlyList<InboxTask> tasks, InboxSortMode sortMode, string searchText, IMaybe<DateTime> day)
    {
        // The filters are lazy. A null or empty search text keeps every task; otherwise the title
        // or description must contain it, ignoring case. An empty day keeps every task. A day
        // compares date parts only, so a task at 14:30 matches the day it falls on.
        var shown = tasks
            .Where(t => string.IsNullOrEmpty(searchText)
                        || t.Title.Contains(searchText, StringComparison.OrdinalIgnoreCase)
                        || t.Description.Contains(searchText, StringComparison.OrdinalIgnoreCase))
            .Where(t => day.Select(d => t.Date.Date == d.Date).Otherwise(true));
        // Priority and Default give the same order: important tasks first, each part newest first.
        // An unknown sortMode throws ArgumentOutOfRangeException as soon as GetItems is called.
        return sortMode switch
        {
            InboxSortMode.DateAscending => Tasks(shown.OrderBy(t => t.Date)),
            InboxSortMode.DateDescending => Tasks(shown.OrderByDescending(t => t.Date)),
            InboxSortMode.Priority or InboxSortMode.Default =>
                Tasks(shown.OrderByDescending(t => t.IsImportant).ThenByDescending(t => t.Date)),
            InboxSortMode.Date => Grouped(shown.OrderByDescending(t => t.Date).GroupBy(t => dayTitle(t.Date.Date))),
            InboxSortMode.Workflow => Grouped(shown.OrderBy(t => t.WorkflowName).ThenByDescending(t => t.Date).GroupBy(t => t.WorkflowName)),
            _ => throw new ArgumentOutOfRangeException(nameof(sortMode), sortMode, null)
        };
    }

    /// <summary>
    /// Wraps each task as the left side of an Either so tasks and headings share one sequence.
    /// </summary>
    private static IEnumerable<IEither<InboxTask, InboxCategory>> Tasks(IEnumerable<InboxTask> tasks) =>
        tasks.Select(t => (IEither<InboxTask, InboxCategory>)new Either<InboxTask, InboxCategory>(t));

    /// <summary>
    /// Each group yields its heading, made from the group key, then its tasks. GroupBy keeps groups
    /// in the order of their first task. Example in Date mode: A Mon 9:00, B Tue 8:00, C Mon 17:00
    /// sort to B, C, A and give heading Tue, B, heading Mon, C, A.
    /// </summary>
    private static IEnumerable<IEither<InboxTask, InboxCategory>> Grouped(IEnumerable<IGrouping<string, InboxTask>> groups) =>
        groups.SelectMany(g => Tasks(g).Prepend(new Either<InboxTask, InboxCategory>(new InboxCategory(g.Key))));
}
