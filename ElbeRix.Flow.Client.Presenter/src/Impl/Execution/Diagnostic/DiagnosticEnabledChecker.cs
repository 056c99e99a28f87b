using ElbeRix.Flow.Client.Presenter.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Settings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Diagnostic;

/// <summary>
/// The diagnostic check 011 makes over the settings and hands to the home, package and search bridges.
/// Nothing asks it anything yet, so it reads nothing.
/// </summary>
public sealed class DiagnosticEnabledChecker : IDiagnosticEnabledChecker
{
    public DiagnosticEnabledChecker(ISettings settings) { }
}
