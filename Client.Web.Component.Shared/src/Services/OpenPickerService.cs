/*
 * Keeps at most one picker open by remembering the last picker opened and closing the one before
 * it when another opens.
 */
namespace Client.Web.Component.Shared.Services;

public class OpenPickerService
{
    private IClosablePicker? _openPicker;

    public ValueTask PickerOpenedAsync(IClosablePicker picker)
    {
        var previous = _openPicker;
        // The new picker is recorded before the old one is closed. A PickerClosed call that the
        // old picker makes while closing therefore no longer matches and leaves the new picker
        // recorded.
        _openPicker = picker;

        if (previous == null || ReferenceEquals(previous, picker))
        {
            return ValueTask.CompletedTask;
        }

        return previous.ClosePickerAsync();
    }

    public void PickerClosed(IClosablePicker picker)
    {
        // Only the currently recorded picker clears the slot, so a late close from a picker that
        // has already been replaced has no effect.
        if (ReferenceEquals(_openPicker, picker))
        {
            _openPicker = null;
        }
    }
}
