/*
 * Presents the profile menu by pairing the bridge's reads of the current session with presenter
 * actions that all share one load mask and one error dispatcher. Enrol hands the view the user's
 * initials, name and email; OnStarted then asks the bridge whether there are several organisations
 * or environments and passes both flags to the view. Switching only moves the view on to a
 * selector, and log-out first learns whether unsynced work would be left behind, then hands that
 * to the leave confirmation.
 */
using ElbeRix.Flow.Client.Presenter.Env;
using ElbeRix.Flow.Client.Presenter.Impl.Org;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Profile;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Impl.Profile;

/// <summary>
/// The profile menu: the user, switching organisation or environment (the choice is made in their
/// views), and the log-out.
/// </summary>
public class ProfileViewPresenter : IProfileViewPresenter
{
    private readonly ProfileViewBridge _bridge;
    private readonly EnrolledView<IProfileView> _view;

    public ProfileViewPresenter(
        ProfileViewBridge bridge,
        ILogOutInvoker logOutInvoker,
        IUIThreadRunner uiThreadRunner,
        ITranslatedStringsResolver translatedStringsResolver,
        ICustomerEnvironmentsProvider customerEnvironmentsProvider,
        PresenterActionFactory presenterActionFactory,
        IDialogViewer dialogViewer)
    {
        _bridge = bridge;
        _view = new EnrolledView<IProfileView>(uiThreadRunner);
        // The profile view shows no busyness: it shows its switches once Started tells them.
        var loadMask = _view.LoadMask((_, _) => { });
        // Error messages open a dialog, and a logged-out outcome opens a dialog and calls the
        // invoker's OnLogOut.
        var errorDispatcher = new ErrorDispatcher(new ErrorMessageConsequenceHandler(dialogViewer), new LoggedOutConsequenceHandler(dialogViewer, logOutInvoker.OnLogOut));
        // An action whose argument is itself the work (leave => leave()), so whatever the
        // confirmation later runs gets the same mask and error handling as the menu's own actions.
        var later = presenterActionFactory.Create<Func<Task>>(loadMask, errorDispatcher, leave => leave());
        // The confirmation gets later.Start as its way to run its leave step.
        var confirmation = new LeaveConfirmation(dialogViewer, translatedStringsResolver, later.Start, uiThreadRunner);
        OnStarted = presenterActionFactory.Create(loadMask, errorDispatcher, async () =>
        {
            // The environments are fetched from the provider anew each time OnStarted runs.
            var (severalOrganizations, severalEnvironments) = await bridge.GetChoices();
            await _view.Show(view => view.Started(severalOrganizations, severalEnvironments));
        });
        OnOrganizationChange = presenterActionFactory.Create(loadMask, errorDispatcher, () =>
            _view.Show(view => view.TransitionToOrganizationSelector()));
        OnEnvironmentChange = presenterActionFactory.Create(loadMask, errorDispatcher, () =>
            _view.Show(view => view.TransitionToEnvironmentSelector(bridge.GetOrganization())));
        OnLogOut = presenterActionFactory.Create(loadMask, errorDispatcher, async () =>
            await confirmation.LogOut(await bridge.LeavesUnsyncedWork(), logOutInvoker));
    }

    public PresenterAction OnLogOut { get; }

    public PresenterAction OnOrganizationChange { get; }

    public PresenterAction OnEnvironmentChange { get; }

    public PresenterAction OnStarted { get; }

    public Unenroller Enrol(IProfileView view)
    {
        var user = _bridge.GetUser();
        return _view.Enrol(view, v => v.Initialized(user.Initials, user.Name, user.Email));
    }
}
