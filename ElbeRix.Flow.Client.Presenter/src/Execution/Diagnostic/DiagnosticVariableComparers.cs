using System.Globalization;

namespace ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;

/// <summary>
/// Sorts the diagnostic panel's variable rows (the grid hands it the <see cref="DiagnosticVariable"/> of each
/// row). A variable stays before the variables under it in either direction: the grid reverses the order when
/// sorting descending, so <see cref="IsSortingDescending"/> turns that one rule round. Otherwise a subclass's key
/// decides, then the variable path.
/// </summary>
public abstract class DiagnosticVariableComparer : IComparer<object?>
{
    public bool IsSortingDescending { get; set; }

    public int Compare(object? x, object? y)
    {
        if (x is not DiagnosticVariable first || y is not DiagnosticVariable second)
            return 0;
        var byKey = CompareKeys(first, second);
        return byKey != 0 ? byKey : ComparePaths(first.VariablePath, second.VariablePath);
    }

    /// <summary>
    /// Compares by the column's key; 0 leaves the order to the paths.
    /// </summary>
    protected abstract int CompareKeys(DiagnosticVariable x, DiagnosticVariable y);

    private int ComparePaths(VariablePath x, VariablePath y)
    {
        var common = Math.Min(x.Segments.Count, y.Segments.Count);
        for (var i = 0; i < common; i++)
        {
            var bySegment = CompareSegments(x.Segments[i], y.Segments[i]);
            if (bySegment != 0)
                return bySegment;
        }
        var ancestorFirst = x.Segments.Count.CompareTo(y.Segments.Count);
        return IsSortingDescending ? -ancestorFirst : ancestorFirst;
    }

    /// <summary>
    /// Sequence indexes compare as numbers, names as text ignoring case.
    /// </summary>
    private static int CompareSegments(string x, string y) =>
        int.TryParse(x, out var first) && int.TryParse(y, out var second)
            ? first.CompareTo(second)
            : string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
}

/// <summary>
/// Sorts by variable path: siblings by name, each variable followed by the variables under it.
/// </summary>
public class DiagnosticVariableNameComparer : DiagnosticVariableComparer
{
    protected override int CompareKeys(DiagnosticVariable x, DiagnosticVariable y) => 0;
}

/// <summary>
/// Sorts by value: variables without one (records, sequences, missing pins) first, numbers by their amount,
/// other values as text ignoring case.
/// </summary>
public class DiagnosticVariableValueComparer : DiagnosticVariableComparer
{
    protected override int CompareKeys(DiagnosticVariable x, DiagnosticVariable y)
    {
        if (x is not SimpleVariable first || y is not SimpleVariable second)
            return (x is SimpleVariable).CompareTo(y is SimpleVariable);
        if (first.Type == DiagnosticVariableType.Number && second.Type == DiagnosticVariableType.Number
            && double.TryParse(first.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var firstNumber)
            && double.TryParse(second.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var secondNumber))
            return firstNumber.CompareTo(secondNumber);
        return string.Compare(first.Value, second.Value, StringComparison.OrdinalIgnoreCase);
    }
}

/// <summary>
/// Sorts by the type's name as the panel shows it ("-" for a variable without a type).
/// </summary>
public class DiagnosticVariableTypeComparer(IDiagnosticPanelStrings strings) : DiagnosticVariableComparer
{
    protected override int CompareKeys(DiagnosticVariable x, DiagnosticVariable y) =>
        string.Compare(ShownName(x.Type), ShownName(y.Type), StringComparison.OrdinalIgnoreCase);

    private string ShownName(DiagnosticVariableType type) => type switch
    {
        DiagnosticVariableType.Null => "-",
        DiagnosticVariableType.Text => strings.Text,
        DiagnosticVariableType.Number => strings.Number,
        DiagnosticVariableType.Boolean => strings.Boolean,
        DiagnosticVariableType.Date => strings.Date,
        DiagnosticVariableType.Binary => strings.Binary,
        DiagnosticVariableType.Sequence => strings.Sequence,
        DiagnosticVariableType.Record => strings.Record,
        _ => "-"
    };
}
