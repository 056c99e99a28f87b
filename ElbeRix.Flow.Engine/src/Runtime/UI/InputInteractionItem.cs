/*
 * Input items hold a value that can be replaced after they are built; the four sealed subclasses
 * add only their type, which BuildItems picks by control kind.
 */
using ElbeRix.Flow.Engine.Model.Steps.Controls;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Runtime.UI;

/// <summary>
/// A control the user fills in; moving on sets <see cref="OutputVariableName"/> to its value.
/// </summary>
public class InputInteractionItem(Control control, string label, Value value, IReadOnlyList<Value> options) : InteractionItem(control, label, value, options)
{
    /// <summary>
    /// Empty when the control has no variable, and SetInputs skips such items.
    /// </summary>
    public string OutputVariableName => Control.Variable ?? "";

    /// <summary>
    /// Hides the base property so its protected setter can be reached from outside, letting an
    /// entered value be written back onto the item.
    /// </summary>
    public new Value Value
    {
        get => base.Value;
        set => base.Value = value;
    }
}

public sealed class TextInputItem(Control control, string label, Value value, IReadOnlyList<Value> options) : InputInteractionItem(control, label, value, options);

public sealed class NumericInputItem(Control control, string label, Value value, IReadOnlyList<Value> options) : InputInteractionItem(control, label, value, options);

public sealed class ListSelectionItem(Control control, string label, Value value, IReadOnlyList<Value> options) : InputInteractionItem(control, label, value, options);

public sealed class MenuSelectionItem(Control control, string label, Value value, IReadOnlyList<Value> options) : InputInteractionItem(control, label, value, options);
