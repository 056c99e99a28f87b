/*
 * Calendar row control: the view is initialised with an optional colour code and started with a
 * large and a small text. The presenter offers initialise and start.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar.Row;

public interface ICalendarRowPresenter : IControlPresenter, IViewPresenter<ICalendarRowView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnStarted { get; }
}

public interface ICalendarRowView
{
    void Initialize(IMaybe<ColorCode> color);
    void Started(string large, string small);
}
