namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;

/// <summary>
/// What a camera control tells about its picture.
/// </summary>
public interface ICameraQuerist;

/// <summary>
/// Changes the picture of a camera control.
/// </summary>
public interface ICameraMutator;
