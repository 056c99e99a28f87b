using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Client.Web.Component.Shared.Components.CustomMenuSelection;

/// <summary>
/// A searchable menu over MudBlazor's autocomplete. The search is told whether it is the first
/// one, run on opening with the chosen value's own text (callers then list every item), or one
/// the user typed.
/// </summary>
public partial class MenuSelection<T>
{
    private readonly string _popoverId = $"menuSelection_{Guid.NewGuid().ToString("N")[..8]}";

    [Parameter] public T? Value { get; set; }
    [Parameter] public EventCallback<T> ValueChanged { get; set; }
    [Parameter] public Func<string, bool, Task<IEnumerable<T>>> SearchFunc { get; set; } = null!;
    [Parameter] public Func<T, string>? ToStringFunc { get; set; }
    [Parameter] public int? MaxItems { get; set; } = 10;
    [Parameter] public bool Dense { get; set; }
    [Parameter] public Margin Margin { get; set; }
    [Parameter] public Variant Variant { get; set; }
    [Parameter] public bool SelectValueOnTab { get; set; }
    [Parameter] public string? Class { get; set; }
    [Parameter] public string? PopoverClass { get; set; }
    [Parameter] public string? PopOverStyle { get; set; }
    [Parameter] public EventCallback OnInputFocused { get; set; }
    [Parameter] public EventCallback<FocusEventArgs> OnBlur { get; set; }
    [Parameter] public EventCallback OnEnterKeyClicked { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? UserAttributes { get; set; }

    private Task<IEnumerable<T>> Search(string text, CancellationToken cancellationToken)
    {
        var valueText = Value is null ? string.Empty : ToStringFunc?.Invoke(Value) ?? Value.ToString();
        return SearchFunc(text, string.IsNullOrEmpty(text) || text == valueText);
    }

    private Task KeyDown(KeyboardEventArgs args)
        => args.Key == "Enter" ? OnEnterKeyClicked.InvokeAsync() : Task.CompletedTask;
}
