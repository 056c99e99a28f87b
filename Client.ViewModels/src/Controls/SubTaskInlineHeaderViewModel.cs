/*
 * Header view model for an inline sub-task block. It keeps no presenter field: the constructor
 * enrols with and initializes the passed presenter, and the only later input is the Initialize
 * callback setting title, icon, theme colour and pills. No user action is forwarded, so the values
 * stay as Initialize left them.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.SubTask.InlineHeader;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Values;
using System.Collections.Generic;

namespace Client.ViewModels.Controls;

public class SubTaskInlineHeaderViewModel
    : ControlViewModel,
        ISubTaskInlineHeaderView
{
    public SubTaskInlineHeaderViewModel(
        ISubTaskInlineHeaderPresenter presenter,
        Action<IControlPresenter>? presenterGotFocus
    )
        : base(presenter, presenterGotFocus)
    {
        presenter.Enrol(this);
        presenter.OnInitialize.Start();
    }

    public IReadOnlyCollection<string> Pills { get; private set; }
    public ColorCode ThemeColorCode { get; private set; }
    public string Icon { get; private set; }
    public string Title { get; private set; }

    public override T Accept<T>(IControlViewModelVisitor<T> visitor)
    {
        return visitor.Visit(this);
    }

    public void Initialize(
        string title,
        string icon,
        ColorCode themeColorCode,
        IReadOnlyCollection<string> pills
    )
    {
        Title = title;
        Icon = icon;
        ThemeColorCode = themeColorCode;
        Pills = pills;
        // One notification for Title covers this update; the other three properties raise none.
        RaisePropertyChanged(nameof(Title));
    }
}
