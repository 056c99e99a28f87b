/*
 * Reports the device's current connectivity and raises an event when it changes.
 */
namespace Client.Core.Network;

public interface IDeviceConnectivityProvider
{
    DeviceConnectivity GetCurrent();
    event EventHandler<DeviceConnectivity>? Changed;
}
