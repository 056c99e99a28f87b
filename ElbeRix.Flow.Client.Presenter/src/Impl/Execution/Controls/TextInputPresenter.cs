/*
 * Presents a text input and keeps the control's value in step with it. Typed and scanned text both
 * pass through ValueTexts.Typed, so an empty text is stored as null. The view is initialized from
 * ValueTexts.Of of the current value. Completing the input moves the step forward, and the flag
 * fixed at construction picks the multi-line or single-line view.
 */
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.TextInput;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// A text input, single or multi-line: each change is the variable's text (nothing typed is null);
/// a required one refuses to move on empty; completing it moves the step on; a scan fills it in.
/// </summary>
public sealed class TextInputPresenter : ControlPresenter<ITextInputView>, ITextInputPresenter
{
    private readonly bool _multiline;
    private readonly bool _keyboardCompatibility;
    private readonly IUserStepStrings _strings;

    public TextInputPresenter(ControlContext context, bool multiline, bool keyboardCompatibility, IUserStepStrings strings) : base(context)
    {
        _multiline = multiline;
        _keyboardCompatibility = keyboardCompatibility;
        _strings = strings;
        OnChangeValue = context.Actions.Create<string>(async text =>
        {
            Value = ValueTexts.Typed(text);
            await ShowInputState(false, "");
        });
        OnCompleted = context.Actions.Create(() => context.Step.Forward());
    }

    public PresenterAction<string> OnChangeValue { get; }

    public PresenterAction OnCompleted { get; }

    public override T Select<T>(IControlMapper<T> mapper) => _multiline ? mapper.TextInputMultiLine(this) : mapper.TextInput(this);

    /// <summary>
    /// Emptiness is judged on the shown text, so null counts as empty. So does any value that
    /// ValueTexts.Of shows as nothing, such as a record or a sequence.
    /// </summary>
    public override Task<bool> Validate() => Given(ValueTexts.Of(Value).Length == 0, _strings);

    /// <summary>
    /// Always returns true, so this control takes every scan offered to it. The view gets the raw
    /// scanned text even when an empty scan stores null.
    /// </summary>
    public override bool TakeScannedValue(string value)
    {
        Value = ValueTexts.Typed(value);
        View.Show(view => view.UpdateValue(value));
        return true;
    }

    /// <summary>
    /// allowEmpty is the inverse of Required, and the scanner, casing, suggestion, password,
    /// numeric, url and email options are all fixed off here.
    /// </summary>
    protected override void Initialize(ITextInputView view) => view.Initialize(Label, ValueTexts.Of(Value), canUseCameraScanner: false, _multiline,
        uppercase: false, suggestions: false, password: false, numeric: false, _keyboardCompatibility, url: false, email: false, allowEmpty: !Required,
        Context.TakesFocus, isGridTextInput: false);
}
