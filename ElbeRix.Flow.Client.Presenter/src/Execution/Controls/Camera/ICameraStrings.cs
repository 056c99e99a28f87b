/*
 * Camera control texts: choosing a camera or the library, capture and retake labels, and messages
 * for no cameras or blocked permission.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;

public interface ICameraStrings : IStrings
{
    string Camera { get; }
    string CameraAccessBlockedText { get; }
    string CameraCaptureImageText { get; }
    string CameraRetakeImageText { get; }
    string EnableCameraPermissionsText { get; }
    string Library { get; }
    string NoCamerasText { get; }
    string SelectCamera { get; }
}
