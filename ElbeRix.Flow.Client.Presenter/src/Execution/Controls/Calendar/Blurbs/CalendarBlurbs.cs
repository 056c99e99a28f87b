/*
 * Notes under a calendar: the view is initialised with nothing, then started and updated with the
 * list of blurbs. The presenter offers initialise and start.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar.Blurbs;

public interface ICalendarBlurbsPresenter : IControlPresenter, IViewPresenter<ICalendarBlurbsView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnStarted { get; }
}

public interface ICalendarBlurbsView
{
    void Initialize();
    void Started(IReadOnlyList<CalendarBlurb> blurbs);
    void Update(IReadOnlyList<CalendarBlurb> blurbs);
}
