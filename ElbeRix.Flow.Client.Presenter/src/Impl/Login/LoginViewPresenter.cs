/*
 * Presents the login view. The login action first waits for any log-out under way, then signs in
 * through the mutator and shows the transition it answers with. Changing the installation only
 * stores the choice. Both actions share one load mask, which drives the view's busyness. Enrolling
 * applies the stored language and initializes the view with the current installation.
 */
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Languages;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Values;

namespace ElbeRix.Flow.Client.Presenter.Impl.Login;

public class LoginViewPresenter : ILoginViewPresenter
{
    private readonly ILoginViewQuerist _querist;
    private readonly ILanguageService _languageService;
    private readonly EnrolledView<ILoginView> _view;

    public LoginViewPresenter(
        ILoginViewQuerist querist,
        ILoginViewMutator mutator,
        ILoggingOutState loggingOutState,
        ILanguageService languageService,
        IErrorDispatcher errorDispatcher,
        IUIThreadRunner uiThreadRunner,
        PresenterActionFactory presenterActionFactory)
    {
        _querist = querist;
        _languageService = languageService;
        _view = new EnrolledView<ILoginView>(uiThreadRunner);
        // This mask is passed to both actions, so the view shows busy while either one runs.
        var loadMask = _view.LoadMask((view, busy) => view.UpdateBusyness(busy));
        OnLogin = presenterActionFactory.Create(loadMask, errorDispatcher, async () =>
        {
            // A sign-in does not race the clearing of the session it would replace.
            await loggingOutState.WhenLoggedOut();
            // The view action is chosen from the bridge's answer only after the sign-in completes;
            // a thrown failure goes to the error dispatcher instead.
            await _view.Show(Transition(await mutator.Login()));
        });
        OnChangePort = presenterActionFactory.Create<LoginInstallation>(loadMask, errorDispatcher, installation =>
        {
            // Storing the choice is synchronous, so the action hands back an already completed
            // task.
            mutator.ChangeInstallation(installation);
            return Task.CompletedTask;
        });
    }

    public PresenterAction OnLogin { get; }

    public PresenterAction<LoginInstallation> OnChangePort { get; }

    /// <summary>
    /// The login view shows after a log-out too, so the user's language is applied here as at the start.
    /// </summary>
    public Unenroller Enrol(ILoginView view)
    {
        _languageService.ApplyStoredLanguage();
        return _view.Enrol(view, v => v.Initialize(_querist.GetInstallation()));
    }

    /// <summary>
    /// Stay, and any transition not listed here, maps to an action that leaves the view unchanged.
    /// </summary>
    private static Action<ILoginView> Transition(LoginTransition transition) => transition switch
    {
        LoginTransition.ToHome => view => view.TransitionToHomeView(),
        LoginTransition.ToEnvironments environments => view => view.TransitionToEnvironmentSelector(environments.Organization),
        LoginTransition.ToOrganizations => view => view.TransitionToOrganizationSelectorView(),
        _ => _ => { },
    };
}
