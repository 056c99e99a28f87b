/*
 * Drives the environment list of one organisation. Every action shares one load mask, which flags
 * the view busy, and one error dispatcher, which shows errors in a dialog or logs out. Before
 * selecting an environment or logging out, it asks the querist whether sync work would be left
 * behind. LeaveConfirmation then leaves at once, or after the user agrees in a dialog.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Env;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Link;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Impl.Org;

/// <summary>
/// The environments of one organisation: choosing one opens it and goes home; an organisation the
/// user has no environment of leads back to the organisations.
/// </summary>
public class EnvironmentViewPresenter : IEnvironmentViewPresenter
{
    private readonly EnrolledView<IEnvironmentView> _view;

    public EnvironmentViewPresenter(
        IEnvironmentViewQuerist querist,
        IEnvironmentViewMutator mutator,
        ILogOutInvoker logOutInvoker,
        ITranslatedStringsResolver translatedStringsResolver,
        IApplicationLinkService applicationLinkService,
        IDialogViewer dialogViewer,
        IUIThreadRunner uiThreadRunner,
        PresenterActionFactory presenterActionFactory)
    {
        _view = new EnrolledView<IEnvironmentView>(uiThreadRunner);
        var loadMask = _view.LoadMask((view, busy) => view.UpdateLoadingStatus(busy));
        var errorDispatcher = new ErrorDispatcher(new ErrorMessageConsequenceHandler(dialogViewer), new LoggedOutConsequenceHandler(dialogViewer, logOutInvoker.OnLogOut));
        // Runs a confirmed leave as its own presenter action, with the same mask and error
        // handling, because the dialog's answer comes after the selecting action has returned.
        var later = presenterActionFactory.Create<Func<Task>>(loadMask, errorDispatcher, leave => leave());
        var confirmation = new LeaveConfirmation(dialogViewer, translatedStringsResolver, later.Start, uiThreadRunner);
        OnInitialize = presenterActionFactory.Create(loadMask, errorDispatcher, async () =>
        {
            var environments = await querist.GetEnvironments();
            // An organisation with no environment of the user's sends the view back to the
            // organisation selector instead of listing nothing.
            await _view.Show(environments.Environments.Count == 0
                ? view => view.TransitionToOrganizationSelectorView()
                : view => view.Initialize(environments));
        });
        OnSearch = presenterActionFactory.Create<string>(loadMask, errorDispatcher, text =>
            _view.Show(view => view.SearchResults(querist.Search(text), text)));
        OnEnvironmentSelected = presenterActionFactory.Create<EnvironmentId>(loadMask, errorDispatcher, async environment =>
            await confirmation.SwitchEnvironment(await querist.LeavesUnsyncedWork(environment), async () =>
            {
                // Opening switches the session before the home view is shown, so home comes up in
                // the chosen environment.
                await mutator.Open(environment);
                await _view.Show(view => view.TransitionToHomeView());
            }));
        OnLogOut = presenterActionFactory.Create(loadMask, errorDispatcher, async () =>
            await confirmation.LogOut(await querist.LeavesUnsyncedWork(), logOutInvoker));
    }

    public PresenterAction OnInitialize { get; }

    public PresenterAction<string> OnSearch { get; }

    public PresenterAction<EnvironmentId> OnEnvironmentSelected { get; }

    public PresenterAction OnLogOut { get; }

    /// <summary>
    /// Enrolling does not start OnInitialize; it has to be started on its own.
    /// </summary>
    public Unenroller Enrol(IEnvironmentView view) => _view.Enrol(view, _ => { });
}
