/*
 * Presents a numeric input. Each change or scan is trimmed and parsed, and only a number or empty
 * text replaces the variable. Other text leaves the last accepted value in place and sets a flag
 * instead. Validate shows the not-a-number message ahead of the required-field one, and the step
 * moves on through OnCompleted.
 */
using System.Globalization;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.NumericInput;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// A numeric input: what the user types is the variable's number (nothing typed is null); a text
/// that is no number, or nothing in a required one, keeps the step from moving on with its message.
/// </summary>
public sealed class NumericInputPresenter : ControlPresenter<INumericInputView>, INumericInputPresenter
{
    private readonly bool _keyboardCompatibility;
    private readonly IUserStepStrings _strings;
    /// <summary>
    /// Starts true, so an untouched input is not flagged before the user types.
    /// </summary>
    private bool _isNumber = true;

    public NumericInputPresenter(ControlContext context, bool keyboardCompatibility, IUserStepStrings strings) : base(context)
    {
        _keyboardCompatibility = keyboardCompatibility;
        _strings = strings;
        OnChangeValue = context.Actions.Create<string>(async text =>
        {
            Take(text);
            await ShowInputState(!_isNumber, _isNumber ? "" : _strings.NotANumber);
        });
        OnCompleted = context.Actions.Create(() => context.Step.Forward());
    }

    public PresenterAction<string> OnChangeValue { get; }

    public PresenterAction OnCompleted { get; }

    public override T Select<T>(IControlMapper<T> mapper) => mapper.NumericInput(this);

    public override async Task<bool> Validate()
    {
        // Not-a-number wins over required: typing "abc" into a required empty field gives
        // NotANumber. An empty string means valid and clears the shown error.
        var error = !_isNumber ? _strings.NotANumber : Required && Value.IsNull() ? _strings.RequiredField : "";
        await ShowInputState(error.Length > 0, error);
        return error.Length == 0;
    }

    public override bool TakeScannedValue(string value)
    {
        Take(value);
        View.Show(view => view.UpdateValue(value));
        return true;
    }

    protected override void Initialize(INumericInputView view) =>
        view.Initialize(Label, ValueTexts.Of(Value), canUseCameraScanner: false, _keyboardCompatibility, allowEmpty: !Required, Context.TakesFocus);

    private void Take(string text)
    {
        var typed = text.Trim();
        // Parses with the invariant culture and NumberStyles.Number, so " 1,234.5 " becomes 1234.5
        // whatever the device's locale.
        var isNumber = decimal.TryParse(typed, NumberStyles.Number, CultureInfo.InvariantCulture, out var number);
        // Empty text counts as valid and sets null. Invalid text leaves Value unchanged, so only
        // this flag records the error.
        _isNumber = typed.Length == 0 || isNumber;
        if (_isNumber)
            Value = isNumber ? ValueFactory.Instance.Number(number) : ValueFactory.Instance.Null();
    }
}
