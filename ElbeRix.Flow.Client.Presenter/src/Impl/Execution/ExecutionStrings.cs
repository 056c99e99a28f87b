/*
 * Supplies the texts of the execution screen, each looked up by its "Execution." key in the
 * translations and given an English text alongside.
 */
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution;

/// <summary>
/// Each property calls Translate again on every read and this class keeps no copy, so a text read
/// later reflects the translations as they stand then.
/// </summary>
public sealed class ExecutionStrings(Translations translations) : IExecutionStrings
{
    public string ApplicationEnd => translations.Translate("Execution.ApplicationEnd", "The application has ended.");
    public string ApplicationError => translations.Translate("Execution.ApplicationError", "The application stopped because of an error.");
    public string Back => translations.Translate("Execution.Back", "Back");
    public string CollapseUserStep => translations.Translate("Execution.CollapseUserStep", "Collapse");
    public string DiagnosticModeToggle => translations.Translate("Execution.DiagnosticModeToggle", "Diagnostic mode");
    public string Exit => translations.Translate("Execution.Exit", "Exit");
    public string ExpandUserStep => translations.Translate("Execution.ExpandUserStep", "Expand");
    public string Pause => translations.Translate("Execution.Pause", "Pause");
    public string Previous => translations.Translate("Execution.Previous", "Previous");
    public string Reload => translations.Translate("Execution.Reload", "Reload");
    public string StepNameText => translations.Translate("Execution.StepNameText", "Step");
    /// <summary>
    /// The quit dialog shows this as its message, with Exit as both its title and its confirm
    /// button.
    /// </summary>
    public string QuitQuestion => translations.Translate("Execution.QuitQuestion", "Do you want to stop this app? What you entered is lost.");
}
