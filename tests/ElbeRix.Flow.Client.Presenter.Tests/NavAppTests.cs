/*
 * Tests nav app executions after signing in to the production environment. The first test starts
 * the dashboard app and lays it out in a 300 by 600 area, using a measurer that sizes every
 * component 40 by 20. It checks the element tree and positions, a toggle change, a scroll
 * extension that reports no more content, and going back with the busy mask cleared. The second
 * test checks that a sequential app gets no nav app start, and that a version the server lacks
 * shows one message and no tree. Changed turns property notifications into awaitable tasks with a
 * timeout.
 */
using System.ComponentModel;
using System.Drawing;
using Client.Core.Tests;
using Client.Glossary;
using Client.ViewModels;
using ElbeRix.Flow.Client.Presenter.Impl.NavApp;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.NavApp;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Tests;

[Collection(nameof(LocalServer))]
public sealed class NavAppTests
{
    private static readonly AppId Dashboard = new(Guid.Parse("50000000-0000-4000-8000-000000000007"));

    public NavAppTests(LocalServer server) => server.PointClientHere();

    [Fact]
    public async Task TheStandInsNavAppStartsLaysOutSwitchesItsToggleHasNothingMoreToScrollAndGoesBack()
    {
        var c = await SignedInToProd();
        var cleared = 0;
        // The callback only counts its calls; the later assertion expects exactly one once the
        // view has started.
        var service = c.CreateNavAppService(() => cleared++);

        var start = (await service.TryStart(Dashboard)).Otherwise(() => throw new InvalidOperationException("No start."));
        var view = new NavAppExecutionViewModel(c.CreateNavAppExecutionViewPresenter(start, new ToggleMeasurer()));
        // The listener is attached before Enrol so the BannerColor change that marks the start is
        // not missed.
        var started = Changed(view, nameof(view.BannerColor));
        view.Enrol(view);
        await started;
        var laidOut = Changed(view, nameof(view.RootElement));
        // Laying out at width 300 and height 600 gives the root the layout (0, 0, 300, 600)
        // checked below.
        view.EvaluateLayout(300, 600);
        await laidOut;

        Assert.Equal((1, "Dashboard", ColorCode.Parse("#37474F").Otherwise(ColorCode.White)), (cleared, view.Title, view.BannerColor));
        var root = Assert.IsType<ContainerElementInstance>(view.RootElement);
        Assert.Equal(new Layout(0, 0, 300, 600, default), root.Layout);
        Assert.Equal(["title", "visits", "offline"], root.Children.Select(child => child.Id.Value));
        var visits = Assert.IsType<RepeaterElementInstance>(root.Children[1]);
        // Repeater children are named by the repeater id, the item index and the element id.
        Assert.Equal(["visits/0/card", "visits/1/card"], visits.Children.Select(child => child.Id.Value));
        // The items are placed in the repeater's parent, where the page draws them.
        Assert.Equal([56f, 128f], visits.Children.Select(child => child.Layout.Y));
        var offline = Assert.IsType<ToggleElementInstance>(root.Children[2]);
        // The toggle starts off, and its height of 20 comes from ToggleMeasurer.
        Assert.Equal((false, 200f, 20f), (offline.Value, offline.Layout.Y, offline.Layout.Height));

        var switched = Changed(view, nameof(view.RootElement));
        // Reporting the toggle interaction makes the view rebuild RootElement, with the same
        // toggle now switched on.
        view.ReportInteraction(new NavAppInteraction.ToggleChanged(offline.Id, true));
        await switched;
        Assert.True(Assert.IsType<ToggleElementInstance>(((ContainerElementInstance)view.RootElement).Children[2]).Value);

        var exhausted = new TaskCompletionSource<NavAppElementId>();
        view.ScrollableContentExhausted += (_, id) => exhausted.TrySetResult(id);
        // Asking the repeater for more content raises ScrollableContentExhausted with that
        // repeater's id.
        view.RequestScrollableExtension(visits.Id);
        Assert.Equal(visits.Id, await exhausted.Task.WaitAsync(TimeSpan.FromSeconds(10)));

        var back = new TaskCompletionSource();
        view.TransitionedToPreviousView += (_, _) => back.TrySetResult();
        view.Back();
        await back.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Empty(c.Dialogs.Messages);
        for (var waited = 0; view.IsBusy; waited += 10)
        {
            // The mask is hidden once the back action has ended, just after the view was moved back.
            Assert.True(waited < 10_000, "The mask stayed.");
            await Task.Delay(10);
        }
    }

    [Fact]
    public async Task AnAppThatIsNoNavAppIsNotStartedAndAVersionTheServerLacksShowsAMessage()
    {
        var c = await SignedInToProd();
        var service = c.CreateNavAppService(() => { });

        // This id belongs to a sequential app, so TryStart gives none, which is checked after the
        // view has failed.
        var sequential = await service.TryStart(new AppId(Guid.Parse("50000000-0000-4000-8000-000000000001")));
        var start = (await service.TryStart(Dashboard)).Otherwise(() => throw new InvalidOperationException("No start."));
        // The start is copied with its version replaced by a new random one, so the server has no
        // such version.
        var presenter = c.CreateNavAppExecutionViewPresenter(start with { AppVersionReference = start.AppVersionReference with { AppVersion = new AppVersion(Guid.NewGuid()) } }, new ToggleMeasurer());
        var view = new NavAppExecutionViewModel(presenter);
        // Completes only when IsBusy changes and is false, so the test waits until the start
        // attempt is over.
        var failed = Changed(view, nameof(view.IsBusy), () => !view.IsBusy);
        view.Enrol(view);
        await failed;

        Assert.False(sequential.IsSome());
        Assert.Single(c.Dialogs.Messages);
        Assert.Null(view.RootElement);
    }

    private static async Task<Composition> SignedInToProd()
    {
        var c = await Composition.Create();
        await c.SignIn();
        await c.Switcher.SwitchTo(c.LoginStateMemory.GetEnvironments().Single(environment => environment.Environment == LocalServer.NorthwindProd));
        return c;
    }

    /// <summary>
    /// Completes the returned task when the named property changes and the optional predicate
    /// holds, and fails after 10 seconds. The handler is never detached, so later changes are
    /// ignored through TrySetResult.
    /// </summary>
    private static Task Changed(INotifyPropertyChanged view, string property, Func<bool>? when = null)
    {
        var changed = new TaskCompletionSource();
        view.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == property && (when?.Invoke() ?? true))
                changed.TrySetResult();
        };
        return changed.Task.WaitAsync(TimeSpan.FromSeconds(10));
    }

    /// <summary>
    /// Gives every component type the same fixed size, which keeps the layout numbers in the first
    /// test predictable.
    /// </summary>
    private sealed class ToggleMeasurer : INavAppComponentMeasurer
    {
        public SizeF Measure(NavAppComponentType type) => new(40, 20);
    }
}
