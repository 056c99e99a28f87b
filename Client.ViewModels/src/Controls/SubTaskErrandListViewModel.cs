/*
 * Bridges a sub-task errand-list presenter to a bindable view model. The constructor enrols with
 * the presenter and starts its initialize command; the presenter fills identity, title, errands
 * and the add permission through Initialize and later swaps the errand list through UpdateErrands.
 * Open, add and remove only start presenter commands, and TransitionToExecutionView turns the
 * presenter's request into a TransitionedToExecution event.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.SubTask.ErrandList;
using ElbeRix.Flow.Client.Presenter.Shared;
using System.Collections.Generic;

namespace Client.ViewModels.Controls;

public class SubTaskErrandListViewModel : ViewModel, ISubTaskErrandListView
{
    private readonly ISubTaskErrandListPresenter _presenter;

    public SubTaskErrandListViewModel(ISubTaskErrandListPresenter presenter)
    {
        _presenter = presenter;
        _presenter.Enrol(this);
        _presenter.OnInitialize.Start();
    }

    public Guid Identity { get; private set; }
    public IReadOnlyList<Errand> Errands{ get; private set; }
    public string Title { get; private set; }
    public event EventHandler<TransitionedToExecutionViewEventArgs>? TransitionedToExecution;

    public bool CanAddErrand { get; private set; }
    public void OpenErrand(Errand errand)
    {
        _presenter.OnOpenErrand.Start(errand);
    }

    public void AddErrand()
    {
        _presenter.OnAddErrand.Start();
    }

    public void RemoveErrand(Errand errand)
    {
        _presenter.OnRemoveErrand.Start(errand);
    }

    public void Initialize(Guid identity, string title, IReadOnlyList<Errand> errands, bool canAdd)
    {
        Identity = identity;
        Title = title;
        Errands = errands;
        CanAddErrand = canAdd;
        // Only Identity is announced; Title, Errands and CanAddErrand change without their own
        // notification here.
        RaisePropertyChanged(nameof(Identity));
    }

    public void UpdateErrands(IReadOnlyList<Errand> errands)
    {
        // The list is replaced as a whole rather than edited in place.
        Errands = errands;
        RaisePropertyChanged(nameof(Errands));
    }

    public void TransitionToExecutionView(ExecutionId executionId)
    {
        // The second event argument is passed as null; with no subscriber the request is dropped.
        TransitionedToExecution?.Invoke(this, new TransitionedToExecutionViewEventArgs(executionId, null));
    }
}
