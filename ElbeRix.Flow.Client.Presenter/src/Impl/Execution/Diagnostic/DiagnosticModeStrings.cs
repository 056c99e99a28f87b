/*
 * Gives the diagnostic mode's messages. Each property calls Translate with its DiagnosticMode key
 * and an English default on every read. The bridge throws the different-organization text when it
 * refuses a start.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Diagnostic;

public sealed class DiagnosticModeStrings(Translations translations) : IDiagnosticModeStrings
{
    public string AppIsInADifferentOrganizationText => translations.Translate("DiagnosticMode.AppIsInADifferentOrganizationText", "This app belongs to a different organization.");
    public string InDevSwitchToLaunchAppText => translations.Translate("DiagnosticMode.InDevSwitchToLaunchAppText", "Switch to the Dev environment to start this app.");
    public string TryToStartDiagnosticWithMalformedLinkText => translations.Translate("DiagnosticMode.TryToStartDiagnosticWithMalformedLinkText", "The diagnostic link is malformed.");
}
