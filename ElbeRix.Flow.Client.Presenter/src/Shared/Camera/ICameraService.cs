using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Shared.Camera;

/// <summary>
/// Takes a picture with the device's camera, where it has one.
/// </summary>
public interface ICameraService
{
    bool IsCameraAvailable();
}
