using ElbeRix.Flow.Client.Presenter.Shared;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution;

/// <summary>
/// What a Bluetooth LE device is being picked for. No step of the engine asks for a device, so an
/// execution never has such an intention; the device picker's members come with its presenter.
/// </summary>
public sealed class BleIntention(IUIThreadRunner uiThreadRunner)
{
    public bool HasIntention => false;
}
