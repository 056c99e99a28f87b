/*
 * Maps diagnostic enum values to icon resources under the shared static content folder. Breakpoint
 * icons are built from ResourceBasePath plus a file name. The error and start icons are written as
 * full literal paths with the same prefix. GenerateDiagnosticIcon differs from the others: it
 * returns only a bare name, with no folder and no extension.
 */
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;

namespace Client.Web.Component.Shared.Services
{
    public class DiagnosticModeIconHelper : IDiagnosticIconHelper
    {
        private const string ResourceBasePath = "./_content/Client.Web.Component.Shared/icons/";

        public string GenerateDiagnosticIcon(DiagnosticVariableType variableType)
        {
            return GetIconNameForType(variableType);
        }

        public string GetBreakPointIcon(BreakPointType breakPointType)
        {
            // Any BreakPointType not listed here, including values added to the enum later, gets
            // split.svg.
            string name = breakPointType switch
            {
                BreakPointType.MachineStep => "machine-step.svg",
                BreakPointType.UserStep => "user-step.svg",
                BreakPointType.Decision => "decision.svg",
                BreakPointType.Assertion => "assertion.svg",
                BreakPointType.Assignment => "assignment.svg",
                BreakPointType.Checkpoint => "checkpoint.svg",
                BreakPointType.Event => "event.svg",
                BreakPointType.Script => "script.svg",
                BreakPointType.Table => "table.svg",
                _ => "split.svg"
            };

            // For example, Decision gives
            // "./_content/Client.Web.Component.Shared/icons/decision.svg".
            return ResourceBasePath + name;
        }

        public string GetErrorIcon()
        {
            return "./_content/Client.Web.Component.Shared/icons/diagnostic-error.svg";
        }

        public string GetStartIcon()
        {
            return "./_content/Client.Web.Component.Shared/icons/start.svg";
        }

        private static string GetIconNameForType(DiagnosticVariableType type)
        {
            // Only Record and Sequence have their own names, and every other type becomes
            // "primitive".
            string iconName = type switch
            {
                DiagnosticVariableType.Record => "record",
                DiagnosticVariableType.Sequence => "sequence",
                _ => "primitive"
            };

            return iconName;
        }
    }
}
