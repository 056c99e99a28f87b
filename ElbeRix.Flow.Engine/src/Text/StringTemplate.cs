using System.Globalization;
using System.Text;
using ElbeRix.Flow.Engine.Scripting;
using Engine.Scripting2;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Text;

/// <summary>
/// A text with FlowScript in braces, e.g. <c>Order {order.id} for {customer}</c>; <c>{{</c> and <c>}}</c>
/// stand for the braces themselves.
/// </summary>
public sealed record StringTemplate(string Text)
{
    /// <summary>
    /// Texts are put in as they are and null as nothing; an invariant template writes numbers and
    /// date-times in the invariant culture (date-times round-trip), otherwise in the current one.
    /// </summary>
    public async ValueTask<string> ResolveToString(EvaluationEnvironment environment, IReadOnlyList<ModuleMap<Value>> modules, RuntimeOptions options, bool invariant = false)
    {
        var culture = invariant ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture;
        var result = new StringBuilder();
        for (var i = 0; i < Text.Length; i++)
        {
            if (Text[i] is '{' or '}' && i + 1 < Text.Length && Text[i + 1] == Text[i])
                result.Append(Text[i++]);
            else if (Text[i] == '{')
            {
                var end = Close(i);
                var value = await ExpressionParser.Instance.ParseExpression(Text[(i + 1)..end]).Evaluate(environment, modules, options);
                result.Append(await Print(value, culture, invariant));
                i = end;
            }
            else
                result.Append(Text[i]);
        }
        return result.ToString();
    }

    /// <summary>
    /// True when the template gives "true" (in any case) with the environment's modules.
    /// </summary>
    public async ValueTask<bool> IsTruthy(EvaluationEnvironment environment) =>
        string.Equals(await ResolveToString(environment, environment.Modules, environment.Options), "true", StringComparison.OrdinalIgnoreCase);

    private int Close(int open)
    {
        for (int i = open + 1, depth = 0; i < Text.Length; i++)
        {
            if (Text[i] == '}' && depth-- == 0)
                return i;
            if (Text[i] == '{')
                depth++;
        }
        throw new ParseException($"No '}}' closes the '{{' at {open}");
    }

    private static async ValueTask<string> Print(Value value, CultureInfo culture, bool invariant) =>
        value.IsNull() ? ""
        : value.IsText(out var text) ? text
        : value.IsNumber(out var number) ? number.ToString(culture)
        : value.IsDateTime(out var dateTime) ? invariant ? dateTime.ToString("o", culture) : dateTime.ToString(culture)
        : (await value.ToPrintedExpression()).Otherwise("");
}
