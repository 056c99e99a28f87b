/*
 * Fills the home bar from the bridge: its header at initialisation, and the data status badge at
 * start and after each change the bridge reports. The status update is one presenter action,
 * started by the bridge's change callback and also run once directly at start. After that first
 * status, a pending deep link, if the service gives one, becomes the view's question whether to
 * start its workflow.
 */
using ElbeRix.Flow.Client.Presenter.DeepLink;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ExternalApp;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Impl.Launch;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.HomeNav;

/// <summary>
/// The home bar: the environment's name and the user's initials, the badge of local data and sync
/// work as it changes, and the workflow start a deep link asked for, put to the user.
/// </summary>
public class HomeNavControllerPresenter : IHomeNavControllerPresenter
{
    private readonly EnrolledView<IHomeNavControllerView> _view;

    public HomeNavControllerPresenter(
        HomeNavControllerBridge bridge,
        ApplicationLauncher launcher,
        IExecutionStarterState executionStarterState,
        IDeepLinkService deepLinkService,
        IExternalStateService externalStateService,
        Action clearProfile,
        IUIThreadRunner uiThreadRunner,
        ITranslatedStringsResolver translatedStringsResolver,
        IDialogViewer dialogViewer,
        PresenterActionFactory presenterActionFactory)
    {
        _view = new EnrolledView<IHomeNavControllerView>(uiThreadRunner);
        var updateStatus = presenterActionFactory.Create(async () =>
        {
            var status = await bridge.GetMyDataStatus();
            await _view.Show(view => view.UpdateMyDataStatus(status));
        });
        OnInitialize = presenterActionFactory.Create(() =>
        {
            // With no session, the bridge gives empty strings for both.
            var (fullEnvironmentName, userInitials) = bridge.GetHeader();
            return _view.Show(view => view.Initialize(fullEnvironmentName, userInitials));
        });
        OnStarted = presenterActionFactory.Create(async () =>
        {
            // Subscribed before the first read, so a change during that read still starts another
            // update.
            bridge.SubscribeToChanges(updateStatus.Start);
            // Awaited, so the badge has its value before the deep link question appears.
            await updateStatus.ExecuteAsync();
            await _view.Show(view => deepLinkService.Take().IfSome(view.StartWorkflowFromDeepLinkQuestion));
        });
    }

    public PresenterAction OnInitialize { get; }
    public PresenterAction OnStarted { get; }

    public Unenroller Enrol(IHomeNavControllerView view) => _view.Enrol(view, _ => { });
}
