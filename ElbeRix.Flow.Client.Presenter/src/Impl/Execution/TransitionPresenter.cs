using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution;

/// <summary>
/// The progress of a move between rests: visible while it runs, with the name of the step it is at
/// and those it passed before; a new move starts with none.
/// </summary>
public sealed class TransitionPresenter : ITransitionPresenter
{
    private readonly EnrolledView<ITransitionView> _view;
    private readonly List<string> _passed = [];
    private IMaybe<string> _current = Actually.No<string>();
    private bool _visible;

    public TransitionPresenter(IUIThreadRunner uiThreadRunner, PresenterActionFactory presenterActionFactory)
    {
        _view = new EnrolledView<ITransitionView>(uiThreadRunner);
        OnInitialize = presenterActionFactory.Create(() => _view.Show(view => view.Initialize(_visible, _current, [.. _passed])));
    }

    public PresenterAction OnInitialize { get; }

    public Unenroller Enrol(ITransitionView view) => _view.Enrol(view, _ => { });

    public void Begin()
    {
        _visible = true;
        _passed.Clear();
        _current = Actually.No<string>();
        _view.Show(view => view.SetVisible(true));
    }

    public void Progress(string stepName)
    {
        _current.IfSome(_passed.Add);
        _current = stepName.ToSome();
        var (current, passed) = (_current, _passed.ToList());
        _view.Show(view => view.Update(current, passed));
    }

    public void End()
    {
        _visible = false;
        _view.Show(view => view.SetVisible(false));
    }
}
