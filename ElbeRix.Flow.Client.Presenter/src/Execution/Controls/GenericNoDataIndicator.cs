/*
 * Presenter and view of a generic no-data indicator control; the view is initialized with a single
 * text.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls;

public interface IGenericNoDataIndicatorPresenter : IControlPresenter, IViewPresenter<IGenericNoDataIndicatorView>
{
    PresenterAction OnInitialize { get; }
}

public interface IGenericNoDataIndicatorView
{
    void Initialize(string text);
}
