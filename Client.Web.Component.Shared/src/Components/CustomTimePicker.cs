using Client.Web.Component.Shared.Helpers.TimeFormat;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.Globalization;

namespace Client.Web.Component.Shared.Components;

/// <summary>
/// Time picker that accepts loosely typed times and keeps the typed text visible while it cannot be
/// parsed.
/// </summary>
public class CustomTimePicker : MudTimePicker
{
    private DoubleDigitTimeFormatter? _timeFormatter;
    private bool _hasInvalidText;

    [Parameter]
    public EventCallback<string> InvalidTimeEntered { get; set; }
    
    public override async Task SetParametersAsync(ParameterView parameters)
    {
        // MudBlazor removes this.Error when it receives a new Time parameter from the parent.
        // Since the string could not be transformed to a TimeSpan, we already know that the
        // Time parameter we get is the prior accepted value.

        if (_hasInvalidText)
        {
            // Rebuilds the parameter set without Time, so the stale parent value cannot clear the
            // error state or overwrite the invalid text.
            var parameterDictionary = new Dictionary<string, object?>();
            foreach (var parameter in parameters)
            {
                if (!parameter.Name.Equals("Time", StringComparison.OrdinalIgnoreCase))
                {
                    parameterDictionary[parameter.Name] = parameter.Value;
                }
            }
    
            await base.SetParametersAsync(ParameterView.FromDictionary(parameterDictionary));
            return;
        }
        
        await base.SetParametersAsync(parameters);
    }


    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Done after first render because _inputReference is only set once the input has
            // rendered; Immediate makes the converter run while typing.
            _inputReference.Immediate = true;
            // Replaces the converter's text-to-time step with OnGet.
            Converter.GetFunc = OnGet;

            _timeFormatter = TimePickerFormatHelper.DoubleDigitFormatter;
        }

        await base.OnAfterRenderAsync(firstRender);
    }
    
    protected override async Task SubmitAsync()
    {
        await base.SubmitAsync();

        // Runs after the base call so the input shows the Text the base has just settled on.
        await SyncInputTextAsync();
    }

    public override async Task ClearAsync(bool close = true)
    {
        await base.ClearAsync(close);
        await SyncInputTextAsync();
    }

    private Task SyncInputTextAsync()
    {
        // UI time are store in base.Text as ISO string
        // InputText.Text is controlled by FocusOut, refresh it mannually.
        return _inputReference?.SetText(Text ?? string.Empty) ?? Task.CompletedTask;
    }


    /// <summary>
    /// Parses in order: the current converter format, then invariant "hh:mm tt" or "HH:mm", then a
    /// reformatted copy of the text. Returning null keeps the time unset.
    /// </summary>
    private TimeSpan? OnGet(string value)
    {
        Error = false;

        // Supported formats contain minutes and hours; using the proper double-digit is enough.
        // It is still possible to use any format, but the parsing will fail and render the value as regular.

        if (string.IsNullOrEmpty(value))
        {
            // Clearing after an invalid entry tells the parent the time is now null, since the
            // parent still holds the last accepted value.
            if (_hasInvalidText)
            {
                _hasInvalidText = false;

                TimeChanged.InvokeAsync(null);
            }

            return null;
        }

        if (DateTime.TryParseExact(value, TimeFormat, CultureInfo.CurrentUICulture,
                DateTimeStyles.None, out var tempTime))
        {
            _hasInvalidText = false;
            return tempTime.TimeOfDay;
        }

        try
        {
            // An "AM" or "PM" anywhere selects the 12-hour pattern; e.g. "09:30 pm" gives 21:30
            // and "21:30" gives 21:30.
            var result = value.Contains("AM", StringComparison.InvariantCultureIgnoreCase) || value.Contains("PM", StringComparison.InvariantCultureIgnoreCase)
                ? DateTime.ParseExact(value, "hh:mm tt", CultureInfo.InvariantCulture).TimeOfDay
                : DateTime.ParseExact(value, "HH:mm", CultureInfo.InvariantCulture).TimeOfDay;

            _hasInvalidText = false;

            return result;
        }
        catch (Exception)
        {
            Error = true;
            _hasInvalidText = true;

            // Fire-and-forget; the parent hears about the raw text before any reformatting.
            InvalidTimeEntered.InvokeAsync(value);

            if (_timeFormatter is not DoubleDigitTimeFormatter timeFormatter)
            {
                return null;
            }

            var fixedValue = timeFormatter.FixToFormat(value);

            // When the formatter cannot change the text, parsing it again would fail the same way.
            if (fixedValue == value)
            {
                return null;
            }

            // Shows the reformatted text even if it still fails to parse.
            Text = fixedValue;

            // No reason to update MudBlazor on error, Text is just the string from the user.

            // The new procedure is to check if the modified format can be parsed correctly,
            // In that case keep the text but clear the error state/display the value as ok.

            if (DateTime.TryParseExact(fixedValue, TimeFormat, CultureInfo.CurrentUICulture,
                    DateTimeStyles.None, out var fixedTime))
            {
                _hasInvalidText = false;
                return fixedTime.TimeOfDay;
            }

            return null;
        }
    }
}
