/*
 * Always reports internet access over a stable connection. Changed accepts and drops subscribers,
 * so no change is ever raised.
 */
using Client.Core.Network;
using System;

namespace Client.Web.Forms;

public class WindowsDeviceConnectivityProvider : IDeviceConnectivityProvider
{
    public DeviceConnectivity GetCurrent() => new DeviceConnectivity(NetworkReachability.InternetAccess, new[] { NetworkConnectionType.StableConnection });
    public event EventHandler<DeviceConnectivity>? Changed
    {
        add { }
        remove { }
    }
}
