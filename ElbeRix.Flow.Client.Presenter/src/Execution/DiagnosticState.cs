/*
 * Pairs a diagnostic-state presenter, whose actions cover initializing and moving back, forward or
 * next, with a view initialized from one DiagnosticEvent.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution;

public interface IDiagnosticStatePresenter : IViewPresenter<IDiagnosticView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnMoveBack { get; }
    PresenterAction OnMoveForward { get; }
    PresenterAction OnMoveNext { get; }
}

public interface IDiagnosticView
{
    void Initialize(DiagnosticEvent evt, bool canGoBackWithConsequences);
}
