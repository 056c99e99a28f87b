/*
 * Camera service that always reports no camera available, and whose TakePicture completes at once
 * with no file.
 */
using System.Threading.Tasks;
using ElbeRix.Flow.Client.Presenter.Shared.Camera;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Services;

public class CameraService : ICameraService
{
    public bool IsCameraAvailable() => false;

    public Task<IMaybe<FileInputData>> TakePicture() => Task.FromResult(Actually.No<FileInputData>());
}
