namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature;

/// <summary>
/// Id of one signature control, by which its fullscreen view is opened.
/// </summary>
public readonly record struct SignatureInstanceId(Guid Value);
