using ElbeRix.Flow.Client.Presenter.Execution.Scanning;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution;

/// <summary>
/// What a camera or external scan is being made for. The scanner input of a step goes to its scanner
/// trigger or its focused control (the user step presenter), so no intention is kept here.
/// </summary>
public sealed class ScannerIntention : IScannerIntention;
