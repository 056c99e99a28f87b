using System.Globalization;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Diagnostic;

/// <summary>
/// A run's FlowScript values as the diagnostic panel shows them: a record's members and a sequence's items
/// (named by their index) below it, every other value as one text.
/// </summary>
internal static class DiagnosticValues
{
    public static IReadOnlyList<DiagnosticVariable> ToVariables(IEnumerable<KeyValuePair<string, Value>> values, IReadOnlyList<string> parent) =>
        [.. values.Select(pair => ToVariable(pair.Key, pair.Value, [.. parent, pair.Key]))];

    /// <summary>
    /// The value at the path, or null when the variables have none there.
    /// </summary>
    public static Value? Find(IEnumerable<KeyValuePair<string, Value>> values, VariablePath path)
    {
        var value = values.FirstOrDefault(pair => path.Segments.Count > 0 && pair.Key == path.Segments[0]).Value;
        foreach (var segment in path.Segments.Skip(1))
            value = value is null ? null
                : value.IsRecord(out var fields) ? fields.GetValueOrDefault(segment)
                : value.IsMaterializedSequence(out var items) && int.TryParse(segment, out var index) ? items.ElementAtOrDefault(index)
                : null;
        return value;
    }

    /// <summary>
    /// The FlowScript that gives the value; a binary (which has none) by its size.
    /// </summary>
    public static string Print(Value value) =>
        value.IsBinary(out var binary) ? $"binary ({binary.Size} bytes)" : value.ToPrintedExpression().Result.Otherwise(string.Empty);

    private static DiagnosticVariable ToVariable(string name, Value value, IReadOnlyList<string> segments)
    {
        var path = new VariablePath(segments);
        if (value.IsRecord(out var fields))
            return new ComplexVariable(path, name, DiagnosticVariableType.Record, ToVariables(fields, segments));
        if (value.IsMaterializedSequence(out var items))
            return new CollectionComplexVariable(path, name,
                [.. items.Select((item, index) => ToVariable(index.ToString(CultureInfo.InvariantCulture), item, [.. segments, index.ToString(CultureInfo.InvariantCulture)]))]);
        return value.IsText(out var text) ? new SimpleVariable(path, name, DiagnosticVariableType.Text, text)
            : value.IsNumber(out var number) ? new SimpleVariable(path, name, DiagnosticVariableType.Number, number.ToString(CultureInfo.InvariantCulture))
            : value.IsBoolean(out var boolean) ? new SimpleVariable(path, name, DiagnosticVariableType.Boolean, boolean ? "true" : "false")
            : value.IsDateTime(out var date) ? new SimpleVariable(path, name, DiagnosticVariableType.Date, date.ToString("o", CultureInfo.InvariantCulture))
            : value.IsBinary(out _) ? new SimpleVariable(path, name, DiagnosticVariableType.Binary, Print(value))
            : new SimpleVariable(path, name, DiagnosticVariableType.Null, "null");
    }
}
