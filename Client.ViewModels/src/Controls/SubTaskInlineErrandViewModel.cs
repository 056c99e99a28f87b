/*
 * Shows one errand inline inside a sub-task control. The constructor enrols with the presenter and
 * starts initialization, the presenter supplies the errand through Initialize, and Open and Remove
 * only start the matching presenter commands without touching local state.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.SubTask.ErrandList;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.SubTask.InlineErrand;
using ElbeRix.Flow.Client.Presenter.Shared;

namespace Client.ViewModels.Controls;

public class SubTaskInlineErrandViewModel
    : ControlViewModel,
        ISubTaskInlineErrandView
{
    private readonly ISubTaskInlineErrandPresenter _presenter;

    public SubTaskInlineErrandViewModel(
        ISubTaskInlineErrandPresenter presenter,
        Action<IControlPresenter>? presenterGotFocus
    )
        : base(presenter, presenterGotFocus)
    {
        _presenter = presenter;
        _presenter.Enrol(this);
        _presenter.OnInitialize.Start();
    }

    public Errand Errand { get; private set; }

    public override T Accept<T>(IControlViewModelVisitor<T> visitor)
    {
        return visitor.Visit(this);
    }

    public void Initialize(Errand errand)
    {
        Errand = errand;
        RaisePropertyChanged(nameof(Errand));
    }

    public void Open()
    {
        _presenter.OnOpen.Start();
    }

    public void Remove()
    {
        // Errand stays set afterwards; this only starts the presenter's remove command.
        _presenter.OnRemove.Start();
    }
}
