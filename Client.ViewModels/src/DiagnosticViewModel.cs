/*
 * Shows the current diagnostic event and lets the user step back, forward or to the next event
 * through presenter actions. Change notification is delegated to a callback from the creator,
 * which Initialize invokes after storing the event.
 */
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution;

namespace Client.ViewModels;

public class DiagnosticViewModel : ViewModel, IDiagnosticView
{
    private readonly Action _raisePropertyChanged;
    private readonly IDiagnosticStatePresenter _presenter;

    public DiagnosticViewModel(IDiagnosticStatePresenter presenter, Action raisePropertyChanged)
    {
        _raisePropertyChanged = raisePropertyChanged;
        _presenter = presenter;
        _presenter.Enrol(this);
        _presenter.OnInitialize.Start();
    }

    public void Undo()
    {
        _presenter.OnMoveBack.Start();
    }

    public void MoveForward()
    {
        _presenter.OnMoveForward.Start();
    }

    public void MoveNext()
    {
        _presenter.OnMoveNext.Start();
    }

    public DiagnosticEvent? Event { get; private set; }
    public bool CanGoBackWithConsequences { get; private set; }

    public void Initialize(DiagnosticEvent evt, bool canGoBackWithConsequences)
    {
        Event = evt;
        CanGoBackWithConsequences = canGoBackWithConsequences;
        // The injected callback is used instead of this class's own notification, so the owner
        // decides what gets refreshed.
        _raisePropertyChanged();
    }
}
