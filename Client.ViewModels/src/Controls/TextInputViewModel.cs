/*
 * Text-entry control bound to a text-input presenter. Typed text goes through the Value setter,
 * which stores it and starts the presenter's change-value command only when it differs. The
 * presenter pushes prompt, initial value and keyboard flags through Initialize, replacement text
 * through UpdateValue, and error state through UpdateInputState. Complete starts the presenter's
 * completed command.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.TextInput;
using ElbeRix.Flow.Client.Presenter.Shared;

namespace Client.ViewModels.Controls;

public class TextInputViewModel
    : ControlViewModel,
        ITextInputView,
        IControlState
{
    private readonly ITextInputPresenter _presenter;

    /// <summary>
    /// Starts empty so bindings read text before any error state arrives.
    /// </summary>
    public string ErrorText { get; private set; } = string.Empty;

    public TextInputViewModel(
        ITextInputPresenter presenter,
        Action<IControlPresenter>? presenterGotFocus,
        Action? presenterGotBlurred
    )
        : base(presenter, presenterGotFocus, presenterGotBlurred)
    {
        _presenter = presenter;
        _presenter.Enrol(this);
        _presenter.OnInitialize.Start();
    }

    public string Prompt { get; private set; }

    /// <summary>
    /// Backing store for Value; since it starts empty, a later empty assignment hits the equality
    /// check and is ignored.
    /// </summary>
    private string value = string.Empty;

    public string Value
    {
        get => value;
        set
        {
            // Equal text returns early: writing "ab" and then "ab" again starts the change-value
            // command once.
            if (this.value == value)
            {
                return;
            }

            this.value = value;

            // The setter raises no property change itself; UpdateValue raises it after assigning.
            _presenter.OnChangeValue.Start(value);
        }
    }

    public bool CanUseCameraScanner { get; private set; }
    public bool IsMultiline { get; private set; }
    public bool IsUppercase { get; private set; }
    public bool ShowSuggestions { get; private set; }
    public bool IsPassword { get; private set; }
    public bool IsNumeric { get; private set; }
    public bool KeyboardComp { get; private set; }
    public bool IsUrl { get; private set; }
    public bool IsEmail { get; private set; }
    public bool AllowEmpty { get; private set; }
    public bool ShouldTakeFocus { get; private set; }
    public bool HasError { get; private set; }

    public void Complete()
    {
        _presenter.OnCompleted.Start();
    }

    public override T Accept<T>(IControlViewModelVisitor<T> visitor)
    {
        return visitor.Visit(this);
    }

    void ITextInputView.Initialize(
        string prompt,
        string value,
        bool canUseCameraScanner,
        bool multiline,
        bool uppercase,
        bool suggestions,
        bool password,
        bool numeric,
        bool keyboardComp,
        bool url,
        bool email,
        bool allowEmpty,
        bool focusInput,
        bool isGridTextInput
    )
    {
        Prompt = prompt;
        // Goes through the setter, so a non-empty initial value also starts the presenter's
        // change-value command during initialization; an empty one does not.
        Value = value;
        CanUseCameraScanner = canUseCameraScanner;
        IsMultiline = multiline;
        IsUppercase = uppercase;
        ShowSuggestions = suggestions;
        IsPassword = password;
        IsNumeric = numeric;
        KeyboardComp = keyboardComp;
        IsUrl = url;
        IsEmail = email;
        AllowEmpty = allowEmpty;
        ShouldTakeFocus = focusInput;
        // isGridTextInput is not stored; only Prompt raises a change here.
        RaisePropertyChanged(nameof(Prompt));
    }

    void IControlState.UpdateInputState(bool error, string text)
    {
        HasError = error;
        ErrorText = text;
        // Raised one by one so each bound property refreshes.
        RaisePropertyChanged(nameof(HasError));
        RaisePropertyChanged(nameof(ErrorText));
    }

    void ITextInputView.UpdateValue(string value)
    {
        // Also passes through the setter, so text that differs from the current value is sent back
        // to the presenter as a change before the notification is raised.
        Value = value;
        RaisePropertyChanged(nameof(Value));
    }

    public void UpdateCanMoveStatus(bool canMovePrevious, bool couldMoveNext) { }
}
