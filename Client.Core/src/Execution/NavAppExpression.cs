using Engine.Scripting2;
using Engine.Scripting2.Parsing;

namespace Client.Core.Execution;

/// <summary>
/// Factory methods for creating <see cref="FlowExpression"/> instances from expression strings.
/// NavApp layout definitions use this instead of referencing individual FlowExpression subclasses directly.
/// </summary>
public static class NavAppExpression
{
    /// <summary>
    /// Parses an expression string into the appropriate <see cref="FlowExpression"/> subclass.
    /// Examples: "{true}", "{state['myVar']}", "{state['url'] + 'img.jpg'}".
    /// </summary>
    public static FlowExpression Parse(string expression) =>
        ExpressionParser.Instance.ParseExpression(expression);

    /// <summary>
    /// Creates an <see cref="ItemTransformFlowExpression"/> from two expression strings.
    /// Example: ItemTransform("{state}", "backpack") → applies the transform "{state}" to item named "backpack".
    /// </summary>
    public static FlowExpression ItemTransform(string itemExpression, string itemVariableName) =>
        ExpressionParser.Instance.ParseExpression($"({itemExpression})({itemVariableName})");
}
