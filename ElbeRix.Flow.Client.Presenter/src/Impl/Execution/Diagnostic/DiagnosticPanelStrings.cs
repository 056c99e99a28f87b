/*
 * Supplies the diagnostic panel's labels. Each property translates its DiagnosticPanel key afresh
 * on every read, passing an English default as the second argument. Binary, Boolean, Date, Number,
 * Record, Sequence and Text name value types. The others label actions, columns, search, expanding
 * and collapsing, and a clipboard confirmation.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Diagnostic;

public sealed class DiagnosticPanelStrings(Translations translations) : IDiagnosticPanelStrings
{
    public string Binary => translations.Translate("DiagnosticPanel.Binary", "Binary");
    public string Boolean => translations.Translate("DiagnosticPanel.Boolean", "Boolean");
    public string Continue => translations.Translate("DiagnosticPanel.Continue", "Continue");
    public string Date => translations.Translate("DiagnosticPanel.Date", "Date");
    public string GoToNextStep => translations.Translate("DiagnosticPanel.GoToNextStep", "Go to next step");
    public string Name => translations.Translate("DiagnosticPanel.Name", "Name");
    /// <summary>
    /// The two empty-state texts differ by cause: the app has no variables at all, or the search
    /// leaves none.
    /// </summary>
    public string NoVariablesFoundInApplication => translations.Translate("DiagnosticPanel.NoVariablesFoundInApplication", "No variables found in this application");
    public string NoVariablesFoundSearchCriteria => translations.Translate("DiagnosticPanel.NoVariablesFoundSearchCriteria", "No variables match the search");
    public string Number => translations.Translate("DiagnosticPanel.Number", "Number");
    public string Record => translations.Translate("DiagnosticPanel.Record", "Record");
    public string Search => translations.Translate("DiagnosticPanel.Search", "Search");
    public string Sequence => translations.Translate("DiagnosticPanel.Sequence", "Sequence");
    public string ShowLess => translations.Translate("DiagnosticPanel.ShowLess", "Show less");
    public string ShowMore => translations.Translate("DiagnosticPanel.ShowMore", "Show more");
    public string SuccessfullyCopiedToClipboard => translations.Translate("DiagnosticPanel.SuccessfullyCopiedToClipboard", "Copied to clipboard");
    public string Text => translations.Translate("DiagnosticPanel.Text", "Text");
    public string Type => translations.Translate("DiagnosticPanel.Type", "Type");
    public string Value => translations.Translate("DiagnosticPanel.Value", "Value");
}
