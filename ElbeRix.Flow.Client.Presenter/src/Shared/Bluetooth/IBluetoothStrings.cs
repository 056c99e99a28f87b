/*
 * Bluetooth texts as an IStrings interface with no texts of its own.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Shared.Bluetooth;

public interface IBluetoothStrings : IStrings
{
}
