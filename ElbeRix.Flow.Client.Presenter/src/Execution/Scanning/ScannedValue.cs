namespace ElbeRix.Flow.Client.Presenter.Execution.Scanning;

/// <summary>
/// A value read by a scanner.
/// </summary>
public record ScannedValue(string Value);
