/*
 * Checks how InboxSorter orders, filters and groups three tasks that differ only in day,
 * importance and workflow. Each case flattens the sorter's mixed task and category output into
 * strings, so one array assertion checks both the order and where the category headers fall.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Framework.Util;

namespace Client.ViewModels.Tests;

public class InboxSorterTests
{
    /// <summary>
    /// Only the title, day, importance and workflow vary between tasks. The description is "about "
    /// plus the title, which the filter case below relies on.
    /// </summary>
    private static InboxTask Task(string title, int day, bool important = false, string workflow = "W") =>
        new(title, "about " + title, "#000000", false, important, new DateTime(2024, 5, day, 8, 0, 0), workflow,
            new AppVersionReference(new AppId(Guid.Empty), new AppVersion(Guid.Empty)), title);

    /// <summary>
    /// Tasks become their title and categories become "# " plus their text, so headers stand out in
    /// the expected arrays.
    /// </summary>
    private static string[] Texts(IEnumerable<IEither<InboxTask, InboxCategory>> items) =>
        [.. items.Select(i => i.Match(t => t.Title, c => "# " + c.Text))];

    /// <summary>
    /// Date headers are formatted as month and day, so 2 May appears as "05-02".
    /// </summary>
    private readonly InboxSorter _sorter = new(d => d.ToString("MM-dd"));
    /// <summary>
    /// Three tasks: a on day 1, b on day 3 and important, and c on day 2 in workflow V.
    /// </summary>
    private readonly InboxTask[] _tasks = [Task("a", 1), Task("b", 3, important: true), Task("c", 2, workflow: "V")];

    [Fact]
    public void OrdersFiltersAndGroupsTasks()
    {
        var none = Actually.No<DateTime>();
        // Newest first: b (day 3), c (day 2), a (day 1).
        Assert.Equal(["b", "c", "a"], Texts(_sorter.GetItems(_tasks, InboxSortMode.DateDescending, "", none)));
        Assert.Equal(["a", "c", "b"], Texts(_sorter.GetItems(_tasks, InboxSortMode.DateAscending, "", none)));
        // Here a moves to day 5. It is still placed after the important b, so importance outranks
        // date, and it comes before c (day 2).
        Assert.Equal(["b", "a", "c"], Texts(_sorter.GetItems([Task("a", 5), _tasks[1], _tasks[2]], InboxSortMode.Priority, "", none)));
        // V sorts before W. Inside W, b (day 3) comes before a (day 1).
        Assert.Equal(["# V", "c", "# W", "b", "a"], Texts(_sorter.GetItems(_tasks, InboxSortMode.Workflow, "", none)));
        // With 2 May chosen, only c remains, under the header "05-02".
        Assert.Equal(["# 05-02", "c"], Texts(_sorter.GetItems(_tasks, InboxSortMode.Date, "", new DateTime(2024, 5, 2).ToSome())));
        // Only c's description "about c" contains "ABOUT C", so the filter is expected to ignore
        // case.
        Assert.Equal(["c"], Texts(_sorter.GetItems(_tasks, InboxSortMode.Default, "ABOUT C", none)));
    }
}
