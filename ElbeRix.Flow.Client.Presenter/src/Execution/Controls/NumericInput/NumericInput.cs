/*
 * Presenter of a numeric input, which takes the value as text and a completion, and its view.
 * Initialize sets the prompt, value, scanner, empty-value and focus options; UpdateValue replaces
 * only the shown text.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.NumericInput;

public interface INumericInputPresenter : IControlPresenter, IViewPresenter<INumericInputView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<string> OnChangeValue { get; }
    PresenterAction OnCompleted { get; }
}

public interface INumericInputView
{
    void Initialize(string prompt, string value, bool canUseCameraScanner, bool keyboardComp, bool allowEmpty, bool focusInput);
    void UpdateValue(string value);
}
