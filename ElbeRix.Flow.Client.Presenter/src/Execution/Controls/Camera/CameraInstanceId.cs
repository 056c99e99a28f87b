namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;

/// <summary>
/// Id of one camera control, by which its picture is opened for annotation.
/// </summary>
public readonly record struct CameraInstanceId(Guid Value);
