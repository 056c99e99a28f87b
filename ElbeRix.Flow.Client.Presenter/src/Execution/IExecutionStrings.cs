/*
 * Localized texts of the execution screen: command labels such as back, pause, reload and exit,
 * plus the end, error and quit-question messages.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Execution;

public interface IExecutionStrings : IStrings
{
    string ApplicationEnd { get; }
    string ApplicationError { get; }
    string Back { get; }
    string CollapseUserStep { get; }
    string DiagnosticModeToggle { get; }
    string Exit { get; }
    string ExpandUserStep { get; }
    string Pause { get; }
    string Previous { get; }
    string Reload { get; }
    string StepNameText { get; }
    string QuitQuestion { get; }
}
