using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Client.Web.Component.Shared.Components.CustomDatePicker;

/// <summary>
/// MudBlazor's date picker with two additions: <see cref="AdditionalDateStylesFunc"/> colours a
/// day's marks (an asterisk after the day, an underline under it), and
/// <see cref="InvalidDateEntered"/> reports typed text that is no date.
/// </summary>
public class MudDatePicker : MudBlazor.MudDatePicker
{
    private readonly string _styleId = $"datePicker_{Guid.NewGuid().ToString("N")[..8]}";
    private readonly Dictionary<string, string> _asteriskClasses = new();
    private readonly Dictionary<string, string> _underlineClasses = new();
    private bool _hasNewColors;

    /// <summary>
    /// For a day, the colour of its asterisk and the colour of its underline (CSS colours); an
    /// empty colour leaves that mark out.
    /// </summary>
    [Parameter] public Func<DateTime, Tuple<string, string>>? AdditionalDateStylesFunc { get; set; }

    /// <summary>
    /// Raised with the typed text when it cannot be read as a date.
    /// </summary>
    [Parameter] public EventCallback<string> InvalidDateEntered { get; set; }

    protected override string GetDayClasses(int month, DateTime day)
    {
        var classes = base.GetDayClasses(month, day);
        if (AdditionalDateStylesFunc is null)
        {
            return classes;
        }

        var (asteriskColor, underlineColor) = AdditionalDateStylesFunc(day);
        return $"{classes} {ClassOf(_asteriskClasses, "a", asteriskColor)} {ClassOf(_underlineClasses, "u", underlineColor)}".TrimEnd();
    }

    /// <summary>
    /// One class per colour; a colour seen for the first time gets its rule on the next render.
    /// </summary>
    private string ClassOf(Dictionary<string, string> classes, string mark, string color)
    {
        if (string.IsNullOrWhiteSpace(color))
        {
            return string.Empty;
        }

        if (!classes.TryGetValue(color, out var className))
        {
            className = $"{_styleId}-{mark}{classes.Count}";
            classes[color] = className;
            _hasNewColors = true;
        }

        return className;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        base.BuildRenderTree(builder);
        if (_asteriskClasses.Count == 0 && _underlineClasses.Count == 0)
        {
            return;
        }

        var rules = _asteriskClasses.Select(x => $".{x.Value}::after {{ content: '*'; color: {x.Key}; }}")
            .Concat(_underlineClasses.Select(x => $".{x.Value} p {{ text-decoration: underline; text-decoration-color: {x.Key}; }}"));
        builder.OpenElement(1000, "style");
        builder.AddContent(1001, string.Join("\n", rules));
        builder.CloseElement();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (_hasNewColors)
        {
            _hasNewColors = false;
            StateHasChanged();
        }
    }

    protected override async Task StringValueChangedAsync(string value)
    {
        await base.StringValueChangedAsync(value);
        if (!string.IsNullOrWhiteSpace(value) && ConversionError)
        {
            await InvalidDateEntered.InvokeAsync(value);
        }
    }
}
