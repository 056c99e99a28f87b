/*
 * Drives the home view. On initialization it shows the held packages, favourites, logo and inbox
 * state, starts the organisation's logo download, and then reloads. Inbox changes and logo changes
 * push updates to the view as they arrive. Refreshes of items are serialized by a semaphore. User
 * actions share one load mask and the launch error dispatcher. The contextual menu gets start and
 * inbox entries through this presenter's actions and direct launcher or mutator calls for its
 * other entries.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.Impl.Branding;
using ElbeRix.Flow.Client.Presenter.Impl.Launch;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Link;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.Network;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Home;

/// <summary>
/// The home view: the packages and favourites of the environment (shown as held, then as the reload
/// brings them), the inboxes' state as their tasks change, the organisation's logo as it downloads;
/// starting an app, opening an inbox, an app's contextual menu, and the starts in diagnostic mode.
/// </summary>
public class HomeViewPresenter : IHomeViewPresenter
{
    private readonly IHomeViewQuerist _querist;
    private readonly IHomeViewMutator _mutator;
    private readonly ApplicationLauncher _launcher;
    private readonly ITranslatedStringsResolver _translatedStringsResolver;
    private readonly IUIThreadRunner _uiThreadRunner;
    private readonly PresenterActionFactory _presenterActionFactory;
    private readonly EnrolledView<IHomeView> _view;
    /// <summary>
    /// The semaphore starts with one slot out of one, so only one RefreshItems runs at a time.
    /// </summary>
    private readonly SemaphoreSlim _refreshing = new(1, 1);

    public HomeViewPresenter(
        IHomeViewQuerist querist,
        IHomeViewMutator mutator,
        ApplicationLauncher launcher,
        ISettings settings,
        ITranslatedStringsResolver translatedStringsResolver,
        IOnlineStatusProvider onlineStatusProvider,
        ILoggingOutState loggingOutState,
        IExecutionStarterState executionStarterState,
        LogoManager logoManager,
        IApplicationLinkService applicationLinkService,
        IDialogViewer dialogViewer,
        ErrorDispatcher launchErrorDispatcher,
        IUIThreadRunner uiThreadRunner,
        PresenterActionFactory presenterActionFactory)
    {
        _querist = querist;
        _mutator = mutator;
        _launcher = launcher;
        _translatedStringsResolver = translatedStringsResolver;
        _uiThreadRunner = uiThreadRunner;
        _presenterActionFactory = presenterActionFactory;
        _view = new EnrolledView<IHomeView>(uiThreadRunner);
        var loadMask = _view.LoadMask((view, busy) => view.SetBusyness(busy));
        // A single refresh action is created here, and its Start is the inbox-change callback, so
        // each change starts a refresh.
        var refreshItems = presenterActionFactory.Create(RefreshItems);
        querist.SubscribeToInboxChanges(refreshItems.Start);
        // Logo changes re-read the logo through the querist and show it along with the completion
        // flag from the event.
        logoManager.SubscribeToLogoChanges((_, complete) => _view.Show(view => view.OnLogoChanged(querist.GetLogo(), complete)));

        // The mode argument is ignored. The held state is shown first, with completion meaning
        // that no logo download is under way. Only then do the logo download and the background
        // reload begin.
        OnInitialize = presenterActionFactory.Create<InitializationMode>(loadMask, launchErrorDispatcher, async _ =>
        {
            var favorites = await querist.GetFavorites();
            var isInboxLoading = await querist.IsAnyInboxLoading();
            await _view.Show(view => view.Initialize(querist.GetPackages(), favorites, querist.GetLogo(), isInboxLoading, !logoManager.IsDownloading()));
            // There is no download when the session has no organisation.
            querist.GetOrganization().IfSome(organization => logoManager.Download([organization]));
            // Passing byUser false makes the inbox refresh use ShowPreview rather than
            // ManualRefresh.
            await Reload(byUser: false);
        });
        // A reload by the user, so the inboxes refresh with ManualRefresh.
        OnReload = presenterActionFactory.Create(loadMask, launchErrorDispatcher, () => Reload(byUser: true));
        OnOpenContextualMenu = presenterActionFactory.Create<FavoriteApp>(loadMask, launchErrorDispatcher, async favorite =>
        {
            var menu = CreateContextualMenu(await querist.GetApplication(favorite.AppId), favorite.Architecture);
            await _view.Show(view => view.OpenContextualMenu(menu));
        });
        // Only the AppId is passed on; the architecture is used only by the contextual menu.
        OnStartApplication = presenterActionFactory.Create<StartApplicationParameters>(loadMask, launchErrorDispatcher,
            async parameters => await Transition(await launcher.Start(parameters.AppId)));
        // The two inbox actions differ only in the context passed to GetInbox: Default here,
        // DiagnosticMode below.
        OnOpenInbox = presenterActionFactory.Create<AppId>(loadMask, launchErrorDispatcher, appId => OpenInbox(appId, InboxTransitionContext.Default));
        OnOpenInboxInDiagnosticMode = presenterActionFactory.Create<AppId>(loadMask, launchErrorDispatcher,
            appId => OpenInbox(appId, InboxTransitionContext.DiagnosticMode));
        // The launcher gets only the AppId of the version reference.
        OnStartApplicationInDiagnosticMode = presenterActionFactory.Create<StartApplicationInDiagnosticModeParameter>(loadMask, launchErrorDispatcher,
            async parameters => await Transition(await launcher.Start(parameters.AppVersionReference.AppId)));
    }

    public PresenterAction<InitializationMode> OnInitialize { get; }
    public PresenterAction OnReload { get; }
    public PresenterAction<FavoriteApp> OnOpenContextualMenu { get; }
    public PresenterAction<StartApplicationParameters> OnStartApplication { get; }
    public PresenterAction<AppId> OnOpenInbox { get; }
    public PresenterAction<AppId> OnOpenInboxInDiagnosticMode { get; }
    public PresenterAction<StartApplicationInDiagnosticModeParameter> OnStartApplicationInDiagnosticMode { get; }

    public Unenroller Enrol(IHomeView view) => _view.Enrol(view, _ => { });

    /// <summary>
    /// Packages, favourites and the inbox flag are read after the mutator's reload and shown in one
    /// Show call.
    /// </summary>
    private async Task Reload(bool byUser)
    {
        await _mutator.Reload(byUser);
        var favorites = await _querist.GetFavorites();
        var isInboxLoading = await _querist.IsAnyInboxLoading();
        await _view.Show(view =>
        {
            view.UpdatePackages(_querist.GetPackages(), favorites);
            view.OnInboxStatusChanged(isInboxLoading);
        });
    }

    /// <summary>
    /// One refresh at a time, so the view ends with the state the last one read.
    /// </summary>
    private async Task RefreshItems()
    {
        // A second refresh waits here until the running one ends. Because refreshes never overlap,
        // the last one to finish has read the latest state.
        await _refreshing.WaitAsync();
        try
        {
            var favorites = await _querist.GetFavorites();
            var isInboxLoading = await _querist.IsAnyInboxLoading();
            await _view.Show(view =>
            {
                view.RefreshItems(favorites);
                view.OnInboxStatusChanged(isInboxLoading);
            });
        }
        finally
        {
            // The semaphore is released in finally, so a failed read or Show does not block every
            // later refresh.
            _refreshing.Release();
        }
    }

    /// <summary>
    /// Launches.Transition picks between the plain execution view and the nav-app execution view
    /// for a launch that may be absent.
    /// </summary>
    private Task Transition(IMaybe<AppLaunch> launch) => _view.Show(Launches.Transition<IHomeView>(launch,
        (view, execution) => view.TransitionToExecutionView(execution), (view, parameters) => view.TransitionToNavAppExecutionView(parameters)));

    /// <summary>
    /// The context decides whether the inbox opens in diagnostic mode.
    /// </summary>
    private Task OpenInbox(AppId appId, InboxTransitionContext context)
    {
        var inbox = _querist.GetInbox(appId, context);
        return _view.Show(view => view.TransitionToInboxView(inbox));
    }

    /// <summary>
    /// Start and open-inbox go through this presenter's actions and so get its load mask and error
    /// dispatcher. Restart, stop and favourite call the launcher and mutator directly. Stop and
    /// favourite then run RefreshItems under the semaphore, so their changes reach the favourites.
    /// </summary>
    private ContextualMenuPresenter CreateContextualMenu(IApplication application, AppArchitectureType architecture) => new(
        application,
        () => Task.FromResult(_querist.GetMenuState(application.Id)),
        new ContextualMenuActions(
            () => OnStartApplication.ExecuteAsync(new StartApplicationParameters(application.Id, architecture)),
            async () => await Transition(await _launcher.Restart(application.Id)),
            async () =>
            {
                await _launcher.Stop(application.Id);
                await RefreshItems();
            },
            async () =>
            {
                _mutator.ToggleFavorite(application.Id);
                await RefreshItems();
            },
            () => OnOpenInbox.ExecuteAsync(application.Id)),
        _translatedStringsResolver, _uiThreadRunner, _presenterActionFactory);
}
