/*
 * Localized diagnostic panel texts. They include the type names that
 * DiagnosticVariableTypeComparer sorts by, labels such as Name, Type and Value, search and
 * show-more labels, and the text AllValues exports when there are no variables.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;

public interface IDiagnosticPanelStrings : IStrings
{
    string Binary { get; }
    string Boolean { get; }
    string Continue { get; }
    string Date { get; }
    string GoToNextStep { get; }
    string Name { get; }
    string NoVariablesFoundInApplication { get; }
    string NoVariablesFoundSearchCriteria { get; }
    string Number { get; }
    string Record { get; }
    string Search { get; }
    string Sequence { get; }
    string ShowLess { get; }
    string ShowMore { get; }
    string SuccessfullyCopiedToClipboard { get; }
    string Text { get; }
    string Type { get; }
    string Value { get; }
}
