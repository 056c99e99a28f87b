namespace ElbeRix.Flow.Client.Presenter.Execution.Scanning;

/// <summary>
/// What a scan made by the user is meant for.
/// </summary>
public interface IScannerIntention;
