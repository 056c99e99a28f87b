/*
 * Calendar adder control: the view gets a text, then is started and updated with whether it is
 * enabled. The presenter offers initialise and start.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar.Adder;

public interface ICalendarAdderPresenter : IControlPresenter, IViewPresenter<ICalendarAdderView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnStarted { get; }
}

public interface ICalendarAdderView
{
    void Initialize(string text);
    void Started(bool enabled);
    void UpdateEnabledness(bool enabled);
}
