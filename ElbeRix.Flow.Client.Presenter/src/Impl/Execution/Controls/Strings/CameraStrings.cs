/*
 * Supplies the camera control's texts. Each property calls Translate on every read, with a
 * "Camera." key and an English text, and nothing is cached here.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls.Strings;

public sealed class CameraStrings(Translations translations) : ICameraStrings
{
    public string Camera => translations.Translate("Camera.Camera", "Camera");
    /// <summary>
    /// The blocked-access text and the permissions hint are separate keys, so each can be
    /// translated on its own.
    /// </summary>
    public string CameraAccessBlockedText => translations.Translate("Camera.CameraAccessBlockedText", "Camera access is blocked.");
    public string CameraCaptureImageText => translations.Translate("Camera.CameraCaptureImageText", "Take picture");
    public string CameraRetakeImageText => translations.Translate("Camera.CameraRetakeImageText", "Retake");
    public string EnableCameraPermissionsText => translations.Translate("Camera.EnableCameraPermissionsText", "Allow camera access in your settings.");
    public string Library => translations.Translate("Camera.Library", "Library");
    public string NoCamerasText => translations.Translate("Camera.NoCamerasText", "No camera found.");
    public string SelectCamera => translations.Translate("Camera.SelectCamera", "Select camera");
}
