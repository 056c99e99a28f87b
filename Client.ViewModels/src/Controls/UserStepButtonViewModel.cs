/*
 * Step button control: after enrolment and the initialize command, the presenter sets text,
 * colour, default flag and enabled state in Initialize and can later change the enabled state;
 * Click starts the presenter's clicked command.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Values;

namespace Client.ViewModels.Controls;

public class UserStepButtonViewModel
    : ControlViewModel,
        IUserStepButtonView
{
    private readonly IUserStepButtonPresenter _presenter;

    public string Text { get; private set; } = string.Empty;

    public UserStepButtonViewModel(
        IUserStepButtonPresenter presenter,
        Action<IControlPresenter>? presenterGotFocus
    )
        : base(presenter, presenterGotFocus)
    {
        _presenter = presenter;
        _presenter.Enrol(this);
        _presenter.OnInitialize.Start();
    }

    public ColorCode ButtonColor { get; private set; }
    public bool IsDefault { get; private set; }
    public bool Enabled { get; private set; }

    public override T Accept<T>(IControlViewModelVisitor<T> visitor)
    {
        return visitor.Visit(this);
    }

    public void Click()
    {
        // Does not check Enabled; every call starts the command.
        _presenter.OnClicked.Start();
    }

    void IUserStepButtonView.Initialize(
        string text,
        bool isEnabled,
        bool isDefault,
        ColorCode buttonColorCode
    )
    {
        IsDefault = isDefault;
        ButtonColor = buttonColorCode;
        Text = text;
        Enabled = isEnabled;
        // An empty property name means all properties changed under INotifyPropertyChanged, so one
        // call covers all four values.
        RaisePropertyChanged(string.Empty);
    }

    void IUserStepButtonView.UpdateEnabledness(bool enabled)
    {
        Enabled = enabled;
        RaisePropertyChanged(nameof(Enabled));
    }
}
