/*
 * Stands in for a camera scanner where none exists: it reports no scanner, and any scan finishes
 * at once with no value.
 */
using ElbeRix.Flow.Client.Presenter.Shared.CameraScanner;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Services;

public class NullCameraScannerService : ICameraScannerService
{
    public bool IsCameraScannerAvailable()
        => false;

    public Task<IMaybe<string>> TryScan(CameraScanOverlay overlay)
        => Task.FromResult(Actually.No<string>());
}
