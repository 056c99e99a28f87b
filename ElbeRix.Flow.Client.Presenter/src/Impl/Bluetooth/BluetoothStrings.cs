/*
 * Offers no Bluetooth strings; the constructor takes the translations but keeps nothing.
 */
using ElbeRix.Flow.Client.Presenter.Shared.Bluetooth;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Bluetooth;

public sealed class BluetoothStrings : IBluetoothStrings
{
    public BluetoothStrings(Translations translations) { }
}
