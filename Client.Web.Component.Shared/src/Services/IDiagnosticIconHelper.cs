/*
 * Supplies icon strings for diagnostics: one per variable type, one per breakpoint type, and fixed
 * icons for errors and start.
 */
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;

namespace Client.Web.Component.Shared.Services;

public interface IDiagnosticIconHelper
{
    public string GenerateDiagnosticIcon(DiagnosticVariableType variableType);
    public string GetBreakPointIcon(BreakPointType breakPointType);
    public string GetErrorIcon();
    public string GetStartIcon();
}
