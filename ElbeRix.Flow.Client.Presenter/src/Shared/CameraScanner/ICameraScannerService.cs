using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Shared.CameraScanner;

/// <summary>
/// Reads a code through the camera; None when the user gave up.
/// </summary>
public interface ICameraScannerService
{
    bool IsCameraScannerAvailable();
}

/// <summary>
/// What the camera view shows over the picture while it scans.
/// </summary>
public record CameraScanOverlay(string Title, string CancelText);
