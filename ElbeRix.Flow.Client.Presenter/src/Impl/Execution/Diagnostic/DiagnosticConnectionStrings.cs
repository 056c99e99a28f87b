/*
 * Implements IDiagnosticConnectionStrings with an empty body, taking translations only as a
 * constructor argument.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Diagnostic;

public sealed class DiagnosticConnectionStrings : IDiagnosticConnectionStrings
{
    public DiagnosticConnectionStrings(Translations translations) { }
}
