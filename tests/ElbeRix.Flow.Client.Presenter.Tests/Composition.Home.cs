/*
 * Builds the home-area presenters and view models for tests over one signed-in environment.
 * OpenHome signs in and switches to LocalServer.NorthwindProd. It wires Client.Core's executions
 * with a real connector task executor on that session's channel, then bundles launcher, jobs,
 * reload, inbox, favorites and recent applications into one HomeServices. Each Create*View method
 * takes that HomeServices, so every screen opened from one OpenHome call works on the same jobs,
 * favorites and inbox. The inbox service reads the InboxStorage that CreateExecutions leaves in
 * Inboxes, so OpenHome has to build the executions before the inbox. Eventually polls a condition
 * while background work such as inbox task generation catches up.
 */
using Client.Core;
using Client.Core.Applications;
using Client.Core.Authentication;
using Client.Core.Execution;
using Client.Core.Inbox;
using Client.Core.Network;
using Client.Core.Network.Endpoints;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Core.Tests;
using Client.ViewModels;
using ElbeRix.Flow.Client.Presenter.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Contextual;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Impl.Branding;
using ElbeRix.Flow.Client.Presenter.Impl;
using ElbeRix.Flow.Client.Presenter.Impl.Home;
using ElbeRix.Flow.Client.Presenter.Impl.HomeNav;
using ElbeRix.Flow.Client.Presenter.Impl.Search;
using ElbeRix.Flow.Client.Presenter.Search;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ExternalApp;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Impl.Launch;
using ElbeRix.Flow.Client.Presenter.Impl.Login;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Link;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.Network;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;
using Microsoft.Extensions.Caching.Memory;

namespace ElbeRix.Flow.Client.Presenter.Tests;

/// <summary>
/// The home screens' presenters as 011 builds them, over Ann's Northwind Prod environment: Client.Core's
/// executions (machine steps through its connector executor), jobs, reload and inbox service against the
/// stand-in.
/// </summary>
public sealed partial class Composition
{
    /// <summary>
    /// The services shared by every home screen of one OpenHome call; each Create*View method picks
    /// out only the members its bridge or presenter needs.
    /// </summary>
    public sealed record HomeServices(ApplicationLauncher Launcher, JobManager Jobs, ReloadService Reload, InboxService Inbox, FavoriteService Favorites,
        RecentApplicationService Recent);

    /// <summary>
    /// The inbox storage of the last <see cref="CreateExecutions"/>.
    /// </summary>
    public InboxStorage? Inboxes { get; private set; }

    /// <summary>
    /// Each read builds a new resolver over the shared Resolver; the home, package and search view
    /// models each get one for their context menus.
    /// </summary>
    public SingleTranslationResolver<IContextualMenuStrings> MenuStrings => new(Resolver, true);

    /// <summary>
    /// The order matters: the session has to exist before the channel is built from it, and
    /// CreateExecutions has to run before InboxService is made, because the two Inboxes! arguments
    /// rely on it having just set that property.
    /// </summary>
    public async Task<HomeServices> OpenHome()
    {
        // The channel is bound to the session returned by OpenNorthwindProd, so connector calls
        // from machine steps are sent with that session.
        var services = await CreateExecutions(CreateConnectorTasks(LocalServer.Channel(await OpenNorthwindProd())));
        var (launcher, jobs) = CreateApplicationLauncher(services);
        // The key is read after the switch, so favorites and recent applications are stored under
        // the opened environment's key.
        var key = new EnvironmentKeyProvider(ApplicationState.GetSessionStateReader).GetCurrentEnvironmentKey();
        // The same InboxStorage fills two constructor parameters. The task generator runs on its
        // own BackgroundTaskRunner, so inbox tasks appear some time after a call returns; tests
        // wait for them with Eventually.
        var inbox = new InboxService(new InboxTaskGenerator(new BackgroundTaskRunner(), services.Executions, new GlobalCancellationState()),
            Inboxes!, Inboxes!, TimeProvider.System, services.Reload, Fake.Of<IPreloadService>(), new BackgroundTaskRunner());
        return new HomeServices(launcher, jobs, services.Reload, inbox, new FavoriteService(StoredSettings, key), new RecentApplicationService(StoredSettings, key));
    }

    /// <summary>
    /// Signs Ann in and opens Northwind's Prod environment; its session.
    /// </summary>
    private async Task<SessionState> OpenNorthwindProd()
    {
        // Sign-in comes first because the environment list is read from LoginStateMemory. Single
        // throws unless exactly one listed environment is LocalServer.NorthwindProd.
        await SignIn();
        await Switcher.SwitchTo(LoginStateMemory.GetEnvironments().Single(environment => environment.Environment == LocalServer.NorthwindProd));
        // Fails with "No session." if the session reader or its state is absent after the switch.
        return ApplicationState.GetSessionStateReader().Bind(reader => reader.GetState()).Otherwise(() => throw new InvalidOperationException("No session."));
    }

    /// <summary>
    /// Client.Core's connector task executor over the channel, without the connectors' sign-in.
    /// </summary>
    private static ConnectorTaskExecutorService CreateConnectorTasks(IRemoteChannel channel) => new(channel, new EnvironmentRequests(),
        new DefaultMachineStepsConnectorRetryOptions(), Fake.Of<IExecutionStorageManager>(), Fake.Of<ITreasureUploaderService>(),
        Fake.Of<IAuthenticationTokenStateResolver>(("GetAuthTokenState", new ValueTask<IMaybe<AuthenticationTokenState>>(new None<AuthenticationTokenState>()))),
        new ConnectorErrorHandlerFactory(Fake.Of<IInteractiveAuthenticationService>()),
        Fake.Of<global::Client.Core.Network.Resilience.IForegroundWaiter>(("WaitForForeground", new ValueTask<bool>(true))), new MemoryCache(new MemoryCacheOptions()));

    /// <summary>
    /// One HomeViewBridge instance fills both bridge parameters of the presenter. Errors the bridge
    /// catches are logged into Caught, and failures go to Failures.
    /// </summary>
    public (HomeViewModel View, HomeViewPresenter Presenter) CreateHomeView(HomeServices home)
    {
        var bridge = new HomeViewBridge(new ExceptionCatcher(new CaughtLogger(Caught)), ApplicationState, home.Reload, home.Jobs, home.Favorites,
            Fake.Of<IApplicationService>(), new LogoReader(Org.Storage, Org.Downloads), new GlobalCancellationState(), Fake.Of<IOfflineDependencyDownloader>(),
            Fake.Of<IPreloadExpirationCheckScheduler>(), home.Inbox, Fake.Of<IDiagnosticEnabledChecker>(), Failures);
        // The logo manager downloads through the composition's Channel, with tokens from
        // ApplicationState, and stores logos in Org.Storage and Org.Downloads.
        var presenter = new HomeViewPresenter(bridge, bridge, home.Launcher, Fake.Of<ISettings>(), Resolver, Fake.Of<IOnlineStatusProvider>(), LoggingOutState,
            Fake.Of<IExecutionStarterState>(), new LogoManager(Org.Downloads, new LogoDownloader(new LogoDownloadService(Channel, new CloudRequests()), Org.Storage,
                new TokenStateProvider(ApplicationState, Fake.Of<ILoginService>(), TimeProvider.System)), new GlobalCancellationState()),
            Fake.Of<IApplicationLinkService>(), Dialogs, CreateLaunchErrorDispatcher(), Ui, Actions);
        var view = new HomeViewModel(presenter, new SingleTranslationResolver<IHomeViewStrings>(Resolver, true), MenuStrings);
        // The view is enrolled with itself before it is returned. The inbox and search views
        // follow the same step; the package view is returned without it.
        view.Enrol(view);
        return (view, presenter);
    }

    /// <summary>
    /// The transition is passed to the bridge as given. Inbox view state is kept in StoredSettings
    /// through SettingsInboxStateMemory, so it is shared with any other presenter over the same
    /// settings.
    /// </summary>
    public (InboxViewModel View, InboxViewPresenter Presenter) CreateInboxView(HomeServices home, InboxTransition transition)
    {
        var bridge = new InboxBridge(transition, home.Inbox, ApplicationState, Fake.Of<IPreloadService>());
        var presenter = new InboxViewPresenter(Fake.Of<IExecutionStarterState>(), bridge, bridge, home.Launcher, Resolver,
            new SettingsInboxStateMemory(StoredSettings, new CaughtLogger(Caught)), Dialogs, Actually.No<IDiagnosticConnectionHandler>(),
            Fake.Of<IExecutionRunState>(), Ui, BannerSupports.NONE, TimeProvider.System, Actions);
        var view = new InboxViewModel(presenter);
        view.Enrol(view);
        return (view, presenter);
    }

    /// <summary>
    /// The bridge works on the single package given and reads favorites, jobs, reload and inbox
    /// from the same HomeServices as the other screens.
    /// </summary>
    public (ApplicationPackageContentViewModel View, ApplicationPackageContentPresenter Presenter) CreatePackageView(HomeServices home, ApplicationPackageId package)
    {
        var bridge = new ApplicationPackageContentBridge(package, ApplicationState, home.Jobs, home.Favorites, home.Reload, home.Inbox,
            Fake.Of<IApplicationService>(), Fake.Of<IDiagnosticEnabledChecker>(), Failures);
        var presenter = new ApplicationPackageContentPresenter(bridge, bridge, home.Launcher, Resolver, Fake.Of<IExecutionStarterState>(),
            CreateLaunchErrorDispatcher(), Dialogs, Ui, Actions);
        return (new ApplicationPackageContentViewModel(presenter, MenuStrings), presenter);
    }

    /// <summary>
    /// The one SearchViewBridge serves three roles: it backs the SearchProvider and fills two
    /// further presenter parameters.
    /// </summary>
    public (SearchViewModel View, SearchViewPresenter Presenter) CreateSearchView(HomeServices home)
    {
        var bridge = new SearchViewBridge(ApplicationState, home.Favorites, home.Jobs, home.Recent, home.Inbox, Resolver, Fake.Of<IApplicationService>(),
            Fake.Of<IDiagnosticEnabledChecker>());
        var presenter = new SearchViewPresenter(new SearchProvider(bridge), bridge, home.Launcher, bridge, Fake.Of<IExecutionStarterState>(), Resolver, Ui,
            Dialogs, CreateLaunchErrorDispatcher(), Actions);
        var view = new SearchViewModel(presenter, new SingleTranslationResolver<ISearchViewStrings>(Resolver, true), MenuStrings);
        view.Enrol(view);
        return (view, presenter);
    }

    /// <summary>
    /// The sync-work manager always answers GetSyncWorkState with (true, false), and the () =&gt; {
    /// } callback does nothing. Deep links come from the caller, so a test can drive navigation
    /// through its own DeepLinkService.
    /// </summary>
    public (HomeNavControllerViewModel View, HomeNavControllerPresenter Presenter) CreateHomeNavView(HomeServices home, DeepLinkService deepLinks) =>
        CreateHomeNavView(new HomeNavControllerPresenter(new HomeNavControllerBridge(ApplicationState, new ExceptionCatcher(new CaughtLogger(Caught)), home.Jobs,
                new EnvironmentSelection(), Fake.Of<IPreloadService>(), new PreloadApplicationEventHandler(),
                Fake.Of<ISyncWorkManager>(("GetSyncWorkState", Task.FromResult((true, false)))), Fake.Of<IPreloadExpirationCheckScheduler>(), new BackgroundTaskRunner()),
            home.Launcher, Fake.Of<IExecutionStarterState>(), deepLinks, Fake.Of<IExternalStateService>(), () => { }, Ui, Resolver, Dialogs, Actions));

    /// <summary>
    /// Pairs a new view model with the presenter it wraps; unlike the other views, no Enrol call is
    /// made here.
    /// </summary>
    private static (HomeNavControllerViewModel, HomeNavControllerPresenter) CreateHomeNavView(HomeNavControllerPresenter presenter) => (new(presenter), presenter);

    /// <summary>
    /// Waits until what the background work (an inbox's tasks being made) leads to holds.
    /// </summary>
    public static async Task Eventually(Func<bool> holds)
    {
        // Checks the condition before each wait, so a condition that already holds returns at
        // once. waited counts only the 50 ms delays, so the assertion fails after 400 delays. For
        // example, if the condition first holds on the third check, waited has reached 100 and two
        // delays have passed.
        for (var waited = 0; !holds(); waited += 50)
        {
            Assert.True(waited < 20000, "The condition did not come to hold.");
            await Task.Delay(50);
        }
    }
}
