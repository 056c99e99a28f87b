/*
 * Exposes a list of calendar blurbs for binding. After enrolling and starting the presenter's
 * initialize step, Initialize only starts the started step. Started and Update both replace the
 * whole list and raise one change notice for it.
 */
using Client.ViewModels.Misc;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar.Blurbs;

namespace Client.ViewModels.Controls;

public class CalendarBlurbsViewModel : ControlViewModel, ICalendarBlurbsView
{
    private readonly ICalendarBlurbsPresenter _presenter;

    /// <summary>
    /// Empty until Started or Update supplies a list; the list passed in is stored by reference,
    /// not copied.
    /// </summary>
    public IReadOnlyList<CalendarBlurb> Blurbs { get; private set; } = [];

    public CalendarBlurbsViewModel(ICalendarBlurbsPresenter presenter,
        Action<IControlPresenter> presenterGotFocus) : base(
        presenter, presenterGotFocus
    )
    {
        _presenter = presenter;
        _presenter.Enrol(this);
        _presenter.OnInitialize.Start();
    }

    public override T Accept<T>(IControlViewModelVisitor<T> visitor) => visitor.Visit(this);

    public void Initialize()
    {
        _presenter.OnStarted.Start();
    }

    public void Started(IReadOnlyList<CalendarBlurb> blurbs)
    {
        Blurbs = blurbs;
        RaisePropertyChanged(nameof(Blurbs));
    }

    public void Update(IReadOnlyList<CalendarBlurb> blurbs)
    {
        Blurbs = blurbs;
        RaisePropertyChanged(nameof(Blurbs));
    }
}
