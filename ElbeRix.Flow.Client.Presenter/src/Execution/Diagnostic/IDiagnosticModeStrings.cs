/*
 * Localized messages for starting diagnostic mode, among them an app in a different organization
 * and a malformed link.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;

public interface IDiagnosticModeStrings : IStrings
{
    string AppIsInADifferentOrganizationText { get; }
    string InDevSwitchToLaunchAppText { get; }
    string TryToStartDiagnosticWithMalformedLinkText { get; }
}
