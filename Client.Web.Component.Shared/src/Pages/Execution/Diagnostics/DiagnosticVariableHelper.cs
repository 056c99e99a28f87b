using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;

namespace Client.Web.Component.Shared.Pages.Execution.Diagnostics;

/// <summary>
/// The diagnostic panel's walks over a step's variables.
/// </summary>
public static class DiagnosticVariableHelper
{
    /// <summary>
    /// Every variable of the step, each before the ones below it.
    /// </summary>
    public static IEnumerable<DiagnosticVariable> GetBenchVariables(IEnumerable<DiagnosticVariable> variables) =>
        variables.SelectMany(variable => variable is ComplexVariable complex
            ? GetBenchVariables(complex.Children).Prepend(variable)
            : [variable]);

    /// <summary>
    /// The variables whose name or value holds the text (any case), with every variable above them,
    /// so a search shows each match under its parents.
    /// </summary>
    public static HashSet<DiagnosticVariable> SearchForVariables(IEnumerable<DiagnosticVariable> variables, string search) =>
        GetBenchVariables(variables).Where(variable => Matches(variable, search)).ToHashSet();

    private static bool Matches(DiagnosticVariable variable, string search) =>
        variable.Name.Contains(search, StringComparison.OrdinalIgnoreCase) || variable switch
        {
            SimpleVariable simple => simple.Value.Contains(search, StringComparison.OrdinalIgnoreCase),
            ComplexVariable complex => complex.ContainsChildWithName(search) || complex.ContainsValue(search),
            _ => false
        };
}
