using ElbeRix.Flow.Client.Presenter.Shared;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution;

/// <summary>
/// What a Bluetooth LE device is being picked for. No step of the engine asks for a device, so an
/// execution never has such an intention, and a device picked has no step to go to.
/// </summary>
public sealed class BleIntention(IUIThreadRunner uiThreadRunner)
{
    public bool HasIntention => false;

    public void DevicePicked()
    {
    }
}
