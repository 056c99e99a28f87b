/*
 * Covers the my data screens. The first test queues two new-order executions while disconnected
 * and checks that the sync work list shows a category row over them as not synced. After
 * reconnecting, it retries each one from its contextual menu: one syncs, and the other fails with
 * the server's message and is then skipped. The second test checks that the price list app needs a
 * preload, and that downloading everything makes it available. It also checks that the resource's
 * own menu downloads it again, with a later timestamp and an expiration time. Contextual menus are
 * tracked in a static map that Open fills.
 */
using Client.Core;
using Client.Core.Network;
using Client.Core.Tests;
using Client.Glossary;
using Client.ViewModels;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Tests;

[Collection(nameof(LocalServer))]
public sealed class MyDataTests
{
    private static readonly AppId NewOrder = new(Guid.Parse("50000000-0000-4000-8000-000000000002"));
    private static readonly AppId PriceList = new(Guid.Parse("50000000-0000-4000-8000-000000000005"));
    private static readonly StepId AddLine = new(Guid.Parse("f80093e0-6139-490a-8f7d-9336d015f611"));
    private static readonly StepId Customer = new(Guid.Parse("83f28fec-5601-4747-96be-ae424210243e"));
    /// <summary>
    /// Builds the script values passed as inputs to the queued executions.
    /// </summary>
    private static readonly ValueFactory Values = ValueFactory.Instance;

    public MyDataTests(LocalServer server) => server.PointClientHere();

    [Fact]
    public async Task QueuedWorkIsListedWhileOfflineThenARetrySyncsItOrShowsItsFailureAndASkipGivesItUp()
    {
        var c = await Composition.Create();
        var services = await c.OpenMyData();
        // With the network set to disconnected, queued work is not uploaded, so the list shows it
        // as not synced with an upload counter of 0/1.
        services.Connectivity.Set(NetworkStatus.Disconnected);
        var order = services.Client.GetState().FindApp(NewOrder).Otherwise(() => throw new InvalidOperationException()).app;
        // Queue returns the execution id, which Open later uses to show that one item. The second
        // order adds a line for a product that the server rejects.
        var submitted = await Composition.Queue(services, order, Customer, "Order for Elbe Deli", new() { ["customerNumber"] = Values.Number(1002) });
        var salt = await Composition.Queue(services, order, AddLine, "Order with salt",
            new() { ["lines"] = Values.Sequence([]), ["product"] = Values.Text("Salt"), ["quantity"] = Values.Number(1) });

        var myData = new MyDataViewModel(c.CreateMyDataViewPresenter(services));
        var list = new SyncWorkViewModel(c.CreateSyncWorkViewPresenter(services), new SingleTranslationResolver<IDateTimeStrings>(c.Resolver, true), TimeProvider.System);
        myData.Enrol(myData);
        list.Enrol(list);
        // Each view model enrols itself. There are three rows: one category followed by the two
        // queued orders.
        await Until(() => myData.HasSyncWorkData && list.ApplicationsWithSyncWork is { Count: 3 });
        Assert.Equal([true, false, false], list.ApplicationsWithSyncWork.Select(row => row.IsCategory));
        Assert.All(list.ApplicationsWithSyncWork.Skip(1), row => Assert.Equal((SyncStatus.NotSynced, "New order", "0/1"), (row.Status, row.Title, row.UploadCounterStatusText)));

        services.Connectivity.Set(NetworkStatus.StableOnline);
        var submittedItems = await Open(c, services, submitted);
        Menu(submittedItems).RetryClick();
        await Until(() => submittedItems.SyncWork.Single().Status == SyncStatus.Synced);
        var saltItems = await Open(c, services, salt);
        Menu(saltItems).RetryClick();
        await Until(() => saltItems.SyncWork.Single().Status == SyncStatus.Errored);
        // Opening the menu again makes the handler attached in Open replace the stored menu. The
        // test waits for a new instance and enrols it, so its SyncWorkItem carries the failure.
        var opened = Menu(saltItems);
        saltItems.SyncWork[0].OpenContextualMenu();
        await Until(() => Menu(saltItems) != opened);
        Menu(saltItems).Enrol(Menu(saltItems));
        Assert.Contains("There is no product 'Salt'.", Menu(saltItems).SyncWorkItem!.Value.ErrorMessage.Otherwise(""));
        Menu(saltItems).SkipClick();
        await Until(() => saltItems.SyncWork.Single().Status == SyncStatus.Skipped);

        // The overall list catches up asynchronously. Ordering the statuses makes the check
        // independent of row order.
        await Until(() => list.ApplicationsWithSyncWork.Skip(1).Select(row => row.Status).Order().SequenceEqual([SyncStatus.Synced, SyncStatus.Skipped]));
        Assert.Empty(c.Dialogs.Messages);
    }

    [Fact]
    public async Task LocalDataListsThePriceListsPreloadAndDownloadsItAllOrOneResource()
    {
        var c = await Composition.Create();
        var services = await c.OpenMyData();
        var apps = new LocalDataViewModel(c.CreateLocalDataViewPresenter(services));
        var resources = new LocalDataContentViewModel(c.CreateLocalDataContentViewPresenter(services, PriceList), new SingleTranslationResolver<IMyDataStrings>(c.Resolver, true));
        apps.Enrol(apps);
        resources.Enrol(resources);
        await Until(() => apps.ApplicationsWithLocalData is { Count: 1 } && resources.LocalData.Count == 1);
        Assert.Equal(("Price list", DownloadStatus.RequiresDownload), (apps.ApplicationsWithLocalData![0].Title, apps.ApplicationsWithLocalData[0].Status));
        Assert.Equal(("Price list", DownloadStatus.Required), (resources.ApplicationTitle, resources.LocalData[0].Status));

        // Downloading all resources moves the app to Ready and the resource to Available.
        apps.StartDownloadingLocalDataResources();
        await Until(() => apps.ApplicationsWithLocalData[0].Status == DownloadStatus.Ready && resources.LocalData[0].Status == DownloadStatus.Available);
        // The first download's time is recorded so the menu's download can be recognised by a
        // later LatestWhen.
        var first = await LatestDownload(services, resources.LocalData[0].PreloadReference);

        LocalDataResourceContextualMenuViewModel? menu = null;
        resources.LocalData[0].ContextualOpened += (_, opened) => menu = opened.ViewModel;
        resources.LocalData[0].ContextClick();
        await Until(() => menu is not null);
        menu!.Enrol(menu);
        Assert.Equal(["Download"], menu.MenuItems!.Select(item => item.Text));
        menu.Click();
        // Result blocks on the storage read inside the polled condition.
        await Until(() => LatestDownload(services, resources.LocalData[0].PreloadReference).Result > first && resources.LocalData[0].Status == DownloadStatus.Available);
        // The expiration lookup uses the app's current version id from the client state together
        // with the resource's preload reference.
        Assert.True((await services.PreloadService.GetExpirationTime(new AppVersionReference(PriceList, services.Client.GetState().Apps[PriceList].Item2.VersionId),
            resources.LocalData[0].PreloadReference)).IsSome());
    }

    /// <summary>
    /// Builds the content view for one execution. The menu handler is attached before enrolling, so
    /// the menu opened here is stored in Menus. The method waits for the single item, opens its
    /// menu, waits for the handler to store it, and enrols it before returning.
    /// </summary>
    private static async Task<SyncWorkContentViewModel> Open(Composition c, Composition.MyDataServices services, ExecutionId execution)
    {
        var items = new SyncWorkContentViewModel(c.CreateSyncWorkContentViewPresenter(services, execution));
        items.ContextualOpened += (_, opened) => Menus[items] = opened.ViewModel;
        items.Enrol(items);
        await Until(() => items.SyncWork is { Count: 1 });
        items.SyncWork[0].OpenContextualMenu();
        await Until(() => Menus.ContainsKey(items));
        Menus[items].Enrol(Menus[items]);
        return items;
    }

    /// <summary>
    /// Keyed by the content view instance, with the entry overwritten each time a menu opens. The
    /// map is static, so entries stay across tests in this class.
    /// </summary>
    private static readonly Dictionary<SyncWorkContentViewModel, SyncWorkItemContextualMenuViewModel> Menus = [];

    private static SyncWorkItemContextualMenuViewModel Menu(SyncWorkContentViewModel items) => Menus[items];

    /// <summary>
    /// Gives DateTimeOffset.MinValue when no state collection is stored, so any real download
    /// compares later; the indexer throws if the reference has no state.
    /// </summary>
    private static async Task<DateTimeOffset> LatestDownload(Composition.MyDataServices services, PreloadReference reference) =>
        (await services.PreloadStorage.GetPreloadStateStorage().ReadStateCollection()).Match(states => states.PreloadStates[reference].LatestWhen, () => DateTimeOffset.MinValue);

    /// <summary>
    /// Polls every 20 ms and fails once 15 seconds have passed.
    /// </summary>
    private static async Task Until(Func<bool> condition)
    {
        for (var waited = 0; !condition(); waited += 20)
        {
            Assert.True(waited < 15000, "The view did not get there.");
            await Task.Delay(20);
        }
    }
}
