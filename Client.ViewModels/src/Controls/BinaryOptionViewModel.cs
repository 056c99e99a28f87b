/*
 * Backs a two-choice control whose two flags stay opposite once either is set, and reports each
 * change to the presenter as a single flag for option one. The constructor enrols with the
 * presenter before starting its initialize step. Initialize, reached through IBinaryView, fills
 * the labels and both flags directly, without the setters and without telling the presenter.
 * SelectedOption reads and writes the same two fields as a three-way value.
 */
using Client.ViewModels.Misc;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Binary;

namespace Client.ViewModels.Controls;

public class BinaryOptionViewModel : ControlViewModel, IBinaryView
{
    private readonly IBinaryPresenter _presenter;

    private bool _optionOneSelected;
    private bool _optionTwoSelected;
    public string OptionOne { get; private set; } = string.Empty;
    public string OptionTwo { get; private set; } = string.Empty;

    public BinaryOptionViewModel(IBinaryPresenter presenter,
        Action<IControlPresenter> presenterGotFocus) : base(
        presenter, presenterGotFocus
    )
    {
        _presenter = presenter;
        _presenter.Enrol(this);
        _presenter.OnInitialize.Start();
    }

    public bool OptionOneSelected
    {
        get => _optionOneSelected;
        set
        {
            // Each setter stores its value and forces the other flag to the opposite. It always
            // sends the presenter the option-one flag, so false means option two is chosen. Only
            // the other property's change notice is raised here.
            if (_optionOneSelected == value) return;
            _optionOneSelected = value;
            _optionTwoSelected = !value;
            _presenter.OnChangeSelectedState.Start(_optionOneSelected);
            RaisePropertyChanged(nameof(OptionTwoSelected));
        }
    }

    public bool OptionTwoSelected
    {
        get => _optionTwoSelected;
        set
        {
            if (_optionTwoSelected == value) return;
            _optionTwoSelected = value;
            _optionOneSelected = !value;
            _presenter.OnChangeSelectedState.Start(_optionOneSelected);
            RaisePropertyChanged(nameof(OptionOneSelected));
        }
    }

    public Options SelectedOption
    {
        get
        {
            // Both flags false, as before any choice or after setting None, reads as None.
            if (!OptionOneSelected && !OptionTwoSelected) return Options.None;
            return OptionOneSelected ? Options.OptionOne : Options.OptionTwo;
        }
        set
        {
            // Setting None clears both fields directly, since each setter flips the other side on;
            // both end false.
            if (value == Options.None)
            {
                _optionOneSelected = false;
                _optionTwoSelected = false;
                _presenter.OnChangeSelectedState.Start(_optionOneSelected);
                RaisePropertyChanged(nameof(OptionOneSelected));
                RaisePropertyChanged(nameof(OptionTwoSelected));
                RaisePropertyChanged(nameof(SelectedOption));
                return;
            }
            // Trace from None to OptionTwo: the first assignment finds the flag already false and
            // returns early. The second sets option two true, clears option one and tells the
            // presenter false.
            OptionOneSelected = value == Options.OptionOne;
            OptionTwoSelected = value == Options.OptionTwo;
            RaisePropertyChanged(nameof(SelectedOption));
        }
    }

    void IBinaryView.Initialize(string optionOne, bool optionOneSelected,
        string optionTwo, bool optionTwoSelected)
    {
        OptionOne = optionOne;
        OptionTwo = optionTwo;
        _optionOneSelected = optionOneSelected;
        _optionTwoSelected = optionTwoSelected;
        RaisePropertyChanged(nameof(OptionOne));
    }

    public override T Accept<T>(IControlViewModelVisitor<T> visitor) => visitor.Visit(this);
}
