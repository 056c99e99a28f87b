/*
 * Shows one calendar row as an optional colour plus a large and a small text. The constructor
 * enrols with the presenter and starts its initialize step. Initialize stores the colour, starts
 * the presenter's started step and then raises the colour notice, and Started fills both texts.
 */
using Client.ViewModels.Misc;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar.Row;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;

namespace Client.ViewModels.Controls;

public class CalendarRowViewModel : ControlViewModel, ICalendarRowView
{
    private readonly ICalendarRowPresenter _presenter;

    /// <summary>
    /// Color holds no value until Initialize stores the one passed in.
    /// </summary>
    public IMaybe<ColorCode> Color { get; private set; } = Actually.No<ColorCode>();
    public string SmallText { get; private set; } = string.Empty;
    public string LargeText { get; private set; } = string.Empty;

    public CalendarRowViewModel(ICalendarRowPresenter presenter,
        Action<IControlPresenter> presenterGotFocus) : base(
        presenter, presenterGotFocus
    )
    {
        _presenter = presenter;
        _presenter.Enrol(this);
        _presenter.OnInitialize.Start();
    }

    public override T Accept<T>(IControlViewModelVisitor<T> visitor) => visitor.Visit(this);

    public void Initialize(IMaybe<ColorCode> color)
    {
        Color = color;
        _presenter.OnStarted.Start();
        RaisePropertyChanged(nameof(Color));
    }

    public void Started(string large, string small)
    {
        // Both texts raise a change notice so bound views show the new values.
        SmallText = small;
        LargeText = large;
        RaisePropertyChanged(nameof(SmallText));
        RaisePropertyChanged(nameof(LargeText));
    }
}
