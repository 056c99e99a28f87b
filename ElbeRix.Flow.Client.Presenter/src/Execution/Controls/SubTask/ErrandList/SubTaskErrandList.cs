/*
 * Declares the errand list's contracts. The presenter handles opening, adding and removing an
 * errand. The view is initialized with its identity, title, errands and whether adding is allowed,
 * then gets replacement lists, and can move to an execution.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.SubTask.ErrandList;

public interface ISubTaskErrandListPresenter : IViewPresenter<ISubTaskErrandListView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<Errand> OnOpenErrand { get; }
    PresenterAction OnAddErrand { get; }
    PresenterAction<Errand> OnRemoveErrand { get; }
}

public interface ISubTaskErrandListView
{
    void Initialize(Guid identity, string title, IReadOnlyList<Errand> errands, bool canAdd);
    void UpdateErrands(IReadOnlyList<Errand> errands);
    void TransitionToExecutionView(ExecutionId executionId);
}
