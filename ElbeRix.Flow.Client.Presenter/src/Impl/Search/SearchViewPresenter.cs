/*
 * Drives the app search view: Enrol shows the recent apps, and OnSearch shows what SearchProvider
 * finds for a text and package together with that text. Starting an app, opening an inbox and
 * opening a contextual menu run under the view's load mask and the launch error dispatcher. Each
 * contextual menu is built when opened, and its start and inbox entries go back through
 * OnStartApplication and OnOpenInbox so they keep that masking and error handling. Every launch
 * outcome goes through Transition, which turns it into one of the view's two execution
 * transitions.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Impl.Home;
using ElbeRix.Flow.Client.Presenter.Impl.Launch;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Search;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Search;

/// <summary>
/// The app search: the recent apps first, then what a text finds; starting an app, opening an inbox,
/// an app's contextual menu.
/// </summary>
public class SearchViewPresenter : ISearchViewPresenter
{
    /// <summary>
    /// Kept for Enrol, which reads the recent apps when a view enrols.
    /// </summary>
    private readonly ISearchViewQuerist _querist;
    private readonly EnrolledView<ISearchView> _view;

    public SearchViewPresenter(
        SearchProvider searchProvider,
        ISearchViewQuerist querist,
        ApplicationLauncher launcher,
        ISearchViewMutator mutator,
        IExecutionStarterState executionStarterState,
        ITranslatedStringsResolver translatedStringsResolver,
        IUIThreadRunner uiThreadRunner,
        IDialogViewer dialogViewer,
        ErrorDispatcher launchErrorDispatcher,
        PresenterActionFactory presenterActionFactory)
    {
        _querist = querist;
        _view = new EnrolledView<ISearchView>(uiThreadRunner);
        // The mask reports busyness to the view through SetBusyness.
        var loadMask = _view.LoadMask((view, busy) => view.SetBusyness(busy));
        // Made without the load mask or error dispatcher, so a search shows no busyness; the
        // search itself runs synchronously before the view is updated.
        OnSearch = presenterActionFactory.Create<string, ApplicationPackageId?>((text, packageId) =>
        {
            var results = searchProvider.Search(text, packageId);
            return _view.Show(view => view.SearchResult(results, text));
        });
        OnStartApplication = presenterActionFactory.Create<StartApplicationParameters>(loadMask, launchErrorDispatcher,
            async parameters => await Transition(await launcher.Start(parameters.AppId)));
        OnOpenInbox = presenterActionFactory.Create<AppId>(loadMask, launchErrorDispatcher, appId =>
        {
            // The inbox is read synchronously from the catalog before the view moves on.
            var inbox = querist.GetInbox(appId);
            return _view.Show(view => view.TransitionToInboxView(inbox));
        });
        OnOpenContextualMenu = presenterActionFactory.Create<SearchResultApp, AppArchitectureType>(loadMask, launchErrorDispatcher, async (app, architecture) =>
        {
            // The menu state is read each time the menu asks for it, wrapped in a completed task,
            // so it reflects favourites or stops made meanwhile.
            var menu = new ContextualMenuPresenter(await querist.GetApplication(app.AppId), () => Task.FromResult(querist.GetMenuState(app.AppId)),
                new ContextualMenuActions(
                    () => OnStartApplication.ExecuteAsync(new StartApplicationParameters(app.AppId, architecture)),
                    async () => await Transition(await launcher.Restart(app.AppId)),
                    async () =>
                    {
                        // Stopping the app comes first, so the refreshed items show it as stopped.
                        await launcher.Stop(app.AppId);
                        await _view.Show(view => view.RefreshItems());
                    },
                    async () =>
                    {
                        // The favourite is toggled before the refresh, so the items show the new
                        // state.
                        mutator.ToggleFavorite(app.AppId);
                        await _view.Show(view => view.RefreshItems());
                    },
                    () => OnOpenInbox.ExecuteAsync(app.AppId)),
                translatedStringsResolver, uiThreadRunner, presenterActionFactory);
            await _view.Show(view => view.OpenContextualMenu(menu));
        });
    }

    public PresenterAction<string, ApplicationPackageId?> OnSearch { get; }
    public PresenterAction<StartApplicationParameters> OnStartApplication { get; }
    public PresenterAction<AppId> OnOpenInbox { get; }
    public PresenterAction<SearchResultApp, AppArchitectureType> OnOpenContextualMenu { get; }

    /// <summary>
    /// The recent apps are read at enrolment, so a view enrolled later sees the apps started since.
    /// </summary>
    public Unenroller Enrol(ISearchView view) => _view.Enrol(view, v => v.Initialize(_querist.GetRecentApplications()));

    /// <summary>
    /// Launches.Transition picks between the two callbacks: one moves to an execution, the other to
    /// a nav app execution view with its parameters.
    /// </summary>
    private Task Transition(IMaybe<AppLaunch> launch) => _view.Show(Launches.Transition<ISearchView>(launch,
        (view, execution) => view.TransitionToExecution(execution), (view, parameters) => view.TransitionToNavAppExecutionView(parameters)));
}
