using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.NavApp;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Impl.NavApp;

/// <summary>
/// The nav app screen: downloads the app, shows its title and colour, lays it out whenever the viewport
/// changes or the user does something in it, grows scrollable containers on request and goes back.
/// A failure shows its message; an expired session shows its message and leaves the screen (the log-out
/// is up to the screens the user returns to).
/// </summary>
public class NavAppExecutionViewPresenter : INavAppExecutionViewPresenter
{
    private readonly EnrolledView<INavAppExecutionView> _view;

    public NavAppExecutionViewPresenter(
        IUIThreadRunner uiThreadRunner,
        INavAppExecutionViewQuerist querist,
        INavAppExecutionViewMutator mutator,
        IDialogViewer dialogViewer,
        ITranslatedStringsResolver translatedStringsResolver,
        PresenterActionFactory presenterActionFactory)
    {
        _view = new EnrolledView<INavAppExecutionView>(uiThreadRunner);
        var failures = new FailureMessageFactory(translatedStringsResolver);
        var loadMask = _view.LoadMask((view, busy) => view.SetBusyness(busy));
        OnBack = presenterActionFactory.Create(() => _view.Show(view => view.TransitionToPreviousView()));
        var errorDispatcher = new ErrorDispatcher(new ErrorMessageConsequenceHandler(dialogViewer), new LoggedOutConsequenceHandler(dialogViewer, OnBack));

        PresenterAction Create(Func<Task> run) => presenterActionFactory.Create(loadMask, errorDispatcher, () => failures.Worded(run));
        PresenterAction<T> CreateOf<T>(Func<T, Task> run) => presenterActionFactory.Create<T>(loadMask, errorDispatcher, argument => failures.Worded(() => run(argument)));

        OnInitialize = Create(mutator.Load);
        // The banner waits for the download that OnInitialize starts, and that action tells of its failure.
        OnStarted = presenterActionFactory.Create(async () =>
        {
            var (title, color) = await querist.GetBanner();
            await _view.Show(view => view.Started(title, color));
        });
        OnEvaluateLayout = CreateOf<NavAppViewport>(async viewport => await ShowRoot(await mutator.Layout(viewport)));
        OnInteraction = CreateOf<NavAppInteraction>(async interaction => await ShowRoot(await mutator.Interact(interaction)));
        OnRequestScrollableExtension = CreateOf<NavAppElementId>(async id => await _view.Show(await mutator.ExtendScrollable(id) switch
        {
            NavAppExtension.Extended extended => view => view.OnScrollableContentExtended(id, extended.Mutations, extended.Subtree),
            _ => view => view.OnScrollableContentExhausted(id),
        }));
    }

    public PresenterAction OnInitialize { get; }

    public PresenterAction OnStarted { get; }

    public PresenterAction OnBack { get; }

    public PresenterAction<NavAppViewport> OnEvaluateLayout { get; }

    public PresenterAction<NavAppElementId> OnRequestScrollableExtension { get; }

    public PresenterAction<NavAppInteraction> OnInteraction { get; }

    public Unenroller Enrol(INavAppExecutionView view) => _view.Enrol(view, v => v.Initialize());

    private Task ShowRoot(IElementInstance root) => _view.Show(view => view.OnRootElementReady(root));
}
