namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;

/// <summary>
/// What a camera control tells about its picture.
/// </summary>
public interface ICameraQuerist
{
    /// <summary>
    /// Opens the control's picture.
    /// </summary>
    Task<Stream> OpenPicture();
}

/// <summary>
/// Changes the picture of a camera control.
/// </summary>
public interface ICameraMutator
{
    /// <summary>
    /// Keeps the picture as the control's picture.
    /// </summary>
    Task SavePicture(Func<Task<Stream>> picture);
}
