/*
 * Holds the text and enabled state of a calendar add control. The constructor enrols with the
 * presenter and starts its initialize step. Initialize stores the text and starts the presenter's
 * started step, and both Started and UpdateEnabledness set Enabled and raise its change notice.
 */
using Client.ViewModels.Misc;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar.Adder;

namespace Client.ViewModels.Controls;

public class CalendarAdderViewModel : ControlViewModel, ICalendarAdderView
{
    private readonly ICalendarAdderPresenter _presenter;

    public string Text { get; private set; } = string.Empty;
    
    public CalendarAdderViewModel(ICalendarAdderPresenter presenter,
        Action<IControlPresenter> presenterGotFocus) : base(
        presenter, presenterGotFocus
    )
    {
        _presenter = presenter;
        _presenter.Enrol(this);
        _presenter.OnInitialize.Start();
    }

    /// <summary>
    /// Stays false until Started or UpdateEnabledness sets it.
    /// </summary>
    public bool Enabled { get; private set; }

    public override T Accept<T>(IControlViewModelVisitor<T> visitor) => visitor.Visit(this);

    public void Initialize(string text)
    {
        Text = text;
        _presenter.OnStarted.Start();
    }

    public void Started(bool enabled)
    {
        Enabled = enabled;
        RaisePropertyChanged(nameof(Enabled));
    }

    public void UpdateEnabledness(bool enabled)
    {
        Enabled = enabled;
        RaisePropertyChanged(nameof(Enabled));
    }
}
