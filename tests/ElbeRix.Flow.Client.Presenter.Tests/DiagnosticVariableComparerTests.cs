/*
 * Checks the panel grid's three column comparers (name, value and shown type) on a flat row list
 * holding a record, its three children and one top-level variable. The expected orders show
 * numeric path segments compared as numbers, so 2 comes before 10. They also show that, by name, a
 * parent row stays ahead of its children whether the sort is rising or falling.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Diagnostic;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Tests;

public sealed class DiagnosticVariableComparerTests
{
    /// <summary>
    /// Builds a simple variable whose path is the dotted text split at the dots, named after the
    /// last segment.
    /// </summary>
    private static SimpleVariable Simple(string path, DiagnosticVariableType type, string value) =>
        new(new VariablePath(path.Split('.')), path.Split('.')[^1], type, value);

    // Sorted as the panel's grid sorts a column: by the comparer, reversed when descending.
    private static string Sorted(DiagnosticVariableComparer comparer, bool descending, params DiagnosticVariable[] variables)
    {
        // The comparer is told the direction too. Descending by name still puts "order" ahead of
        // its children, so the comparer does more than just flip its result.
        comparer.IsSortingDescending = descending;
        var sorted = descending ? variables.OrderByDescending(x => (object)x, comparer) : variables.OrderBy(x => (object)x, comparer);
        return string.Join(" ", sorted.Select(x => x.VariablePath.GetPathAsString()));
    }

    [Fact]
    public void VariablesSortByPathValueOrShownTypeAndAVariableStaysBeforeTheOnesUnderItInBothDirections()
    {
        var order = new ComplexVariable(new VariablePath(["order"]), "order", DiagnosticVariableType.Record,
            [Simple("order.b", DiagnosticVariableType.Text, "x"), Simple("order.10", DiagnosticVariableType.Number, "10"),
             Simple("order.2", DiagnosticVariableType.Number, "9")]);
        // The children come before their parent in the input, so any parent-first result comes
        // from the comparer and not from the input order.
        DiagnosticVariable[] rows = [Simple("total", DiagnosticVariableType.Boolean, "true"), .. order.Children, order];

        Assert.Equal("order order.2 order.10 order.b total", Sorted(new DiagnosticVariableNameComparer(), false, rows));
        Assert.Equal("total order order.b order.10 order.2", Sorted(new DiagnosticVariableNameComparer(), true, rows));
        // By value, the numbers 9 and 10 sort numerically, ahead of "true" and "x".
        Assert.Equal("order order.2 order.10 total order.b", Sorted(new DiagnosticVariableValueComparer(), false, rows));
        // The type comparer orders by the type's shown text, so it needs the panel's strings.
        var strings = IStrings.Create<IDiagnosticPanelStrings>(typeof(DiagnosticPanelStrings), new Translations());
        Assert.Equal("total order.2 order.10 order order.b", Sorted(new DiagnosticVariableTypeComparer(strings), false, rows));
    }
}
