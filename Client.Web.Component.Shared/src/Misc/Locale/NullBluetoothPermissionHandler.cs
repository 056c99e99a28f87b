/*
 * Reports Bluetooth permission as granted, without prompting, as an already completed task.
 */
using ElbeRix.Flow.Client.Presenter.Shared.Bluetooth;

namespace Client.Web.Component.Shared.Misc.Locale;

public class NullBluetoothPermissionHandler : IBluetoothPermissionHandler
{
    public Task<bool> RequestBluetoothPermission()
    {
        return Task.FromResult(true);
    }
}
