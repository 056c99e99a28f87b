using System.Globalization;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// A value as a control shows it: a text as it is, a number and a date in the invariant form, a
/// boolean as true or false, anything else (null, binaries, sequences, records) as nothing.
/// </summary>
public static class ValueTexts
{
    public static string Of(Value value) =>
        value.IsText(out var text) ? text
        : value.IsNumber(out var number) ? number.ToString(CultureInfo.InvariantCulture)
        : value.IsBoolean(out var boolean) ? (boolean ? "true" : "false")
        : value.IsDateTime(out var dateTime) ? dateTime.ToString("g", CultureInfo.InvariantCulture)
        : "";

    /// <summary>
    /// What the user typed as a text value; nothing typed is null.
    /// </summary>
    public static Value Typed(string text) => text.Length == 0 ? ValueFactory.Instance.Null() : ValueFactory.Instance.Text(text);
}
