using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution;

/// <summary>
/// What the execution view shows in place of a user step: the failure a move ended in, a stop for
/// diagnostics or the end. Back leads to the user step before; at a stop, forward goes on to the
/// next rest and next to the next step.
/// </summary>
public sealed class StepEventPresenter : IDiagnosticStatePresenter
{
    private readonly EnrolledView<IDiagnosticView> _view;

    public StepEventPresenter(DiagnosticEvent diagnosticEvent, bool canGoBackWithConsequences, Func<Task> moveBack, Func<Task> moveForward, Func<Task> moveNext,
        IUIThreadRunner uiThreadRunner, PresenterActionFactory presenterActionFactory)
    {
        _view = new EnrolledView<IDiagnosticView>(uiThreadRunner);
        OnInitialize = presenterActionFactory.Create(() => _view.Show(view => view.Initialize(diagnosticEvent, canGoBackWithConsequences)));
        OnMoveBack = presenterActionFactory.Create(moveBack);
        OnMoveForward = presenterActionFactory.Create(moveForward);
        OnMoveNext = presenterActionFactory.Create(moveNext);
    }

    public PresenterAction OnInitialize { get; }

    public PresenterAction OnMoveBack { get; }

    public PresenterAction OnMoveForward { get; }

    public PresenterAction OnMoveNext { get; }

    public Unenroller Enrol(IDiagnosticView view) => _view.Enrol(view, _ => { });
}
