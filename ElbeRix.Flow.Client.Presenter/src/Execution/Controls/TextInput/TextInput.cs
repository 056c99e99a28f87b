/*
 * Declares the text input's contracts. The view is initialized with prompt, value and its
 * keyboard, formatting and validation flags. The presenter takes each changed value and the
 * completion, and the view can have its value replaced.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.TextInput;

public interface ITextInputPresenter : IControlPresenter, IViewPresenter<ITextInputView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<string> OnChangeValue { get; }
    PresenterAction OnCompleted { get; }
}

public interface ITextInputView
{
    void Initialize(string prompt, string value, bool canUseCameraScanner, bool multiline, bool uppercase, bool suggestions, bool password, bool numeric, bool keyboardComp, bool url, bool email, bool allowEmpty, bool focusInput, bool isGridTextInput);
    void UpdateValue(string value);
}
