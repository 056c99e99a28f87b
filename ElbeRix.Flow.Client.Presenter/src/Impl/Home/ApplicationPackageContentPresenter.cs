/*
 * Drives the view of one app package: it reads through the querist, changes things through the
 * mutator and the launcher, and sends every view update through an enrolled view built over the UI
 * thread runner. Each user action is a presenter action that shares one load mask and the launch
 * error dispatcher. Inbox changes start their own action without that mask. The contextual menu's
 * entries call back into this presenter's own actions, so they act exactly as the matching buttons
 * do.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Package;
using ElbeRix.Flow.Client.Presenter.Impl.Launch;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Home;

/// <summary>
/// One package's view: its apps and inboxes (the inboxes' tasks as they are made), the reload,
/// starting, restarting and stopping an app, opening an inbox, favourites, an app's contextual menu.
/// </summary>
public class ApplicationPackageContentPresenter : IApplicationPackageContentPresenter
{
    private readonly IApplicationPackageContentQuerist _querist;
    /// <summary>
    /// The view is reached only through Show on this holder, never through a stored view reference,
    /// so any update goes to whatever view is enrolled at that moment.
    /// </summary>
    private readonly EnrolledView<IApplicationPackageContentView> _view;

    public ApplicationPackageContentPresenter(
        IApplicationPackageContentQuerist querist,
        IApplicationPackageContentMutator mutator,
        ApplicationLauncher launcher,
        ITranslatedStringsResolver translatedStringsResolver,
        IExecutionStarterState executionStarterState,
        ErrorDispatcher launchErrorDispatcher,
        IDialogViewer dialogViewer,
        IUIThreadRunner uiThreadRunner,
        PresenterActionFactory presenterActionFactory)
    {
        _querist = querist;
        _view = new EnrolledView<IApplicationPackageContentView>(uiThreadRunner);
        // The busy-state mask is passed to every user-started action below, but not to
        // OnInitialize or the inbox-change action, and it switches the view's busyness through
        // SetBusyness.
        var loadMask = _view.LoadMask((view, busy) => view.SetBusyness(busy));
        // A new action is created and started for each inbox change. It first sets the changed
        // app's loading indicator and then refreshes the items. The flag it shows asks whether any
        // inbox is loading, not only this app's inbox.
        querist.SubscribeToInboxChanges(appId => presenterActionFactory.Create(async () =>
        {
            var loading = await querist.IsAnyInboxLoading();
            await _view.Show(view => view.UpdateLoadingStateOfInbox(appId, loading));
            await RefreshItems();
        }).Start());

        // Initialization only shows the package name. The content itself waits for OnStarted.
        OnInitialize = presenterActionFactory.Create(() => _view.Show(view => view.Initialize(querist.GetPackageName())));
        // The inboxes are refreshed before anything is read, so the content and loading state that
        // are shown come after that refresh request.
        OnStarted = presenterActionFactory.Create(loadMask, launchErrorDispatcher, async () =>
        {
            await mutator.RefreshInboxes();
            var content = await querist.GetContent();
            var loading = await querist.IsAnyInboxLoading();
            await _view.Show(view => view.Started(content, loading));
        });
        // The package id argument is ignored. The reload always applies to the package this
        // querist serves, and only the content is re-read afterwards.
        OnReload = presenterActionFactory.Create<ApplicationPackageId>(loadMask, launchErrorDispatcher, async _ =>
        {
            await mutator.Reload();
            var content = await querist.GetContent();
            await _view.Show(view => view.UpdatePackage(content));
        });
        // Only the AppId of the parameters reaches the launcher. The launch result, which may be
        // empty, decides the view transition.
        OnStartApplication = presenterActionFactory.Create<StartApplicationParameters>(loadMask, launchErrorDispatcher,
            async parameters => await Transition(await launcher.Start(parameters.AppId)));
        // The inbox is looked up synchronously and handed to the view, which moves to the inbox
        // view.
        OnOpenInbox = presenterActionFactory.Create<AppId>(loadMask, launchErrorDispatcher, appId =>
        {
            var inbox = querist.GetInbox(appId);
            return _view.Show(view => view.TransitionToInboxView(inbox));
        });
        OnRestartApplication = presenterActionFactory.Create<AppId>(loadMask, launchErrorDispatcher,
            async appId => await Transition(await launcher.Restart(appId)));
        // The items are refreshed after the stop, so the app's changed running state reaches the
        // view.
        OnStopApplication = presenterActionFactory.Create<AppId>(loadMask, launchErrorDispatcher, async appId =>
        {
            await launcher.Stop(appId);
            await RefreshItems();
        });
        // The favourite toggle itself is synchronous. The items refresh afterwards so the
        // favourite mark follows it.
        OnToggleFavorite = presenterActionFactory.Create<AppId>(loadMask, launchErrorDispatcher, async appId =>
        {
            mutator.ToggleFavorite(appId);
            await RefreshItems();
        });
        // The menu state is read again each time the menu asks for it, through a completed task
        // around the synchronous GetMenuState. Start keeps the architecture that was given when
        // the menu opened. Every entry goes through this presenter's actions, so it gets the same
        // load mask and error handling.
        OnOpenContextualMenu = presenterActionFactory.Create<AppId, AppArchitectureType>(loadMask, launchErrorDispatcher, async (appId, architecture) =>
        {
            var application = await querist.GetApplication(appId);
            var menu = new ContextualMenuPresenter(application, () => Task.FromResult(querist.GetMenuState(appId)), new ContextualMenuActions(
                    () => OnStartApplication.ExecuteAsync(new StartApplicationParameters(appId, architecture)),
                    () => OnRestartApplication.ExecuteAsync(appId),
                    () => OnStopApplication.ExecuteAsync(appId),
                    () => OnToggleFavorite.ExecuteAsync(appId),
                    () => OnOpenInbox.ExecuteAsync(appId)),
                translatedStringsResolver, uiThreadRunner, presenterActionFactory);
            await _view.Show(view => view.OpenContextualMenu(menu));
        });
    }

    public PresenterAction OnInitialize { get; }
    public PresenterAction OnStarted { get; }
    public PresenterAction<ApplicationPackageId> OnReload { get; }
    public PresenterAction<AppId, AppArchitectureType> OnOpenContextualMenu { get; }
    public PresenterAction<StartApplicationParameters> OnStartApplication { get; }
    public PresenterAction<AppId> OnOpenInbox { get; }
    public PresenterAction<AppId> OnRestartApplication { get; }
    public PresenterAction<AppId> OnStopApplication { get; }
    public PresenterAction<AppId> OnToggleFavorite { get; }

    public Unenroller Enrol(IApplicationPackageContentView view) => _view.Enrol(view, _ => { });

    /// <summary>
    /// Re-reads the whole package content and replaces the view's items with it. Stop, favourite
    /// toggles and inbox changes all use it.
    /// </summary>
    private async Task RefreshItems()
    {
        var content = await _querist.GetContent();
        await _view.Show(view => view.RefreshItems(content));
    }

    /// <summary>
    /// Launches.Transition picks between the plain execution view and the nav-app execution view
    /// for a launch that may be absent.
    /// </summary>
    private Task Transition(IMaybe<AppLaunch> launch) => _view.Show(Launches.Transition<IApplicationPackageContentView>(launch,
        (view, execution) => view.TransitionToExecutionView(execution), (view, parameters) => view.TransitionToNavAppExecutionView(parameters)));
}
