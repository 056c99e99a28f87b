/*
 * Drives an inbox view from start to finish against the shared local server. It opens home and
 * awaits its reload, then opens the inbox for one app version and waits for its two items. It
 * checks the item order for each sort mode and the calendar day filter. It then checks that the
 * sort mode and calendar choices come back when the same inbox is reopened, and that clicking the
 * only task starts a locally running job without any dialog message.
 */
using Client.Core.Tests;
using Client.Glossary;
using Client.ViewModels;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.Impl.Home;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Tests;

/// <summary>
/// All test classes in the LocalServer collection share one server fixture, and xUnit does not run
/// the tests of one collection in parallel.
/// </summary>
[Collection(nameof(LocalServer))]
public sealed class InboxTests
{
    /// <summary>
    /// The inbox is identified by this fixed app id and version pair, with the default context.
    /// </summary>
    private static readonly InboxTransition Visits = new(new AppVersionReference(new AppId(Guid.Parse("50000000-0000-4000-8000-000000000004")),
        new AppVersion(Guid.Parse("60000000-0000-4000-8000-000000000004"))), InboxTransitionContext.Default);

    /// <summary>
    /// xUnit builds a new instance for each test, so the client is pointed at the shared server
    /// before every test.
    /// </summary>
    public InboxTests(LocalServer server) => server.PointClientHere();

    [Fact]
    public async Task TheInboxListsTheTasksItsAppMakesInEachOrderByDayAndStartsOne()
    {
        var composition = await Composition.Create();
        var home = await composition.OpenHome();
        await composition.CreateHomeView(home).Presenter.OnReload.ExecuteAsync();
        var (view, _) = composition.CreateInboxView(home, Visits);
        await Composition.Eventually(() => view.Items.Count == 2);
        Assert.Equal(("Visits", "bell"), (view.InboxTitle, view.InboxIcon));

        // Each call changes the live view's sort mode and rebuilds its items with ChangeViewState.
        // It writes category headers as "-", so one array checks grouping and order together. For
        // example, Date mode gives a header before each task, while Workflow gives one header over
        // both tasks.
        string[] Sorted(InboxSortMode mode)
        {
            view.SortMode = mode;
            view.ChangeViewState();
            return [.. view.Items.Select(item => item.IsCategory ? "-" : item.Title)];
        }
        Assert.Equal(["Visit Harbour Bakery", "Visit Elbe Deli"], Sorted(InboxSortMode.Default));
        Assert.Equal(["Visit Harbour Bakery", "Visit Elbe Deli"], Sorted(InboxSortMode.DateAscending));
        Assert.Equal(["Visit Elbe Deli", "Visit Harbour Bakery"], Sorted(InboxSortMode.DateDescending));
        Assert.Equal(["-", "Visit Elbe Deli", "-", "Visit Harbour Bakery"], Sorted(InboxSortMode.Date));
        Assert.Equal(["-", "Visit Elbe Deli", "Visit Harbour Bakery"], Sorted(InboxSortMode.Workflow));

        // With the calendar on and a day selected, the Workflow list shrinks to one header and one
        // task. HasContentOnDate still reports content for a different day.
        view.ShowCalendar = true;
        view.SelectDay = new DateTime(2025, 6, 3);
        Assert.Equal(["-", "Visit Elbe Deli"], Sorted(InboxSortMode.Workflow));
        Assert.True(view.CalenderInfo!.HasContentOnDate(new DateTime(2025, 6, 2)));
        // A second view of the same inbox comes up with the Workflow mode, the calendar on and the
        // selected day, so these settings are kept per inbox.
        var (reopened, _) = composition.CreateInboxView(home, Visits);
        await Composition.Eventually(() => reopened.Items.Count == 2);
        Assert.Equal((InboxSortMode.Workflow, true, new DateTime(2025, 6, 3)), (reopened.SortMode, reopened.ShowCalendar, reopened.SelectDay));

        // The handler is attached before the click so the event cannot be missed; TrySetResult
        // ignores any later raise, and the wait gives up after 20 seconds.
        var started = new TaskCompletionSource<TransitionedToExecutionViewEventArgs>();
        view.TransitionedToExecution += (_, execution) => started.TrySetResult(execution);
        view.Items.Single(item => item.IsTask).Click();
        var execution = await started.Task.WaitAsync(TimeSpan.FromSeconds(20));
        Assert.True(home.Jobs.HasLocalRunningJob(execution.ExecutionId));
        Assert.Empty(composition.Dialogs.Messages);
    }
}
