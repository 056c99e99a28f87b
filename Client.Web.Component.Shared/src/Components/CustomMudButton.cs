/*
 * Wraps MudButton with a fixed text label and extra CSS classes. Variant, Color and Style pass
 * straight through, and clicks are forwarded to the plain OnClick action.
 */
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Client.Web.Component.Shared.Components;

public class CustomMudButton : ComponentBase
{
    [Parameter, EditorRequired]
    public string Text { get; set; } = string.Empty;

    [Parameter]
    public Variant Variant { get; set; } = Variant.Filled;

    [Parameter]
    public Color Color { get; set; } = Color.Primary;

    [Parameter]
    public string Style { get; set; } = string.Empty;

    [Parameter]
    public string Class { get; set; } = string.Empty;

    [Parameter]
    [EditorRequired]
    public Action OnClick { get; set; } = null!;

    private void OnButtonClick()
    {
        // The null-conditional call ignores a missing OnClick instead of throwing, even though the
        // parameter is marked EditorRequired.
        OnClick?.Invoke();
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudButton>(0);
        __builder.AddComponentParameter(1, "Variant", Variant);
        __builder.AddComponentParameter(2, "Color", Color);
        __builder.AddComponentParameter(3, "Style", Style);
        __builder.AddComponentParameter(4, "Class", GetCustomClass());
        // The click is wrapped in an EventCallback bound to this component, so Blazor re-renders
        // it after the action runs.
        __builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnButtonClick));
        __builder.AddAttribute(6, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<MudText>(7);
            __builder2.AddComponentParameter(8, "Class", "customMudButtonText");
            __builder2.AddAttribute(9, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.AddContent(10, Text);
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }

    private string GetCustomClass()
    {
        // For example, Class "wide" with Variant.Outlined gives "wide customMudButton
        // customMudButtonOutlined"; with any other variant a trailing space remains.
        return Class + " customMudButton " + (Variant == Variant.Outlined ? "customMudButtonOutlined" : string.Empty);
    }
}
