using ElbeRix.Flow.Engine.Model.Steps.Controls;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Runtime.UI;

/// <summary>
/// A control of a user step as evaluated for the user: its label, value and options.
/// </summary>
public abstract class InteractionItem(Control control, string label, Value value, IReadOnlyList<Value> options)
{
    public Control Control => control;
    public string Label => label;
    public Value Value { get; protected set; } = value;
    public IReadOnlyList<Value> Options => options;
}

/// <summary>
/// A control that shows something and takes no input.
/// </summary>
public sealed class DisplayItem(Control control, string label, Value value, IReadOnlyList<Value> options) : InteractionItem(control, label, value, options);

public sealed class ListPresentationItem(Control control, string label, Value value, IReadOnlyList<Value> options) : InteractionItem(control, label, value, options);
