/*
 * Shows the Prompt parameter as body2 MudText with the class "controlPrompt", and renders nothing
 * when the prompt is null, empty or only whitespace.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

public class ControlPrompt : ComponentBase
{
    [Parameter]
    public string Prompt { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (!string.IsNullOrWhiteSpace(Prompt))
        {
            __builder.OpenComponent<MudText>(0);
            __builder.AddComponentParameter(1, "Typo", Typo.body2);
            __builder.AddComponentParameter(2, "Class", "controlPrompt");
            __builder.AddAttribute(3, "ChildContent", (RenderFragment)(__builder2 =>
            {
                __builder2.AddContent(4, Prompt);
            }));
            __builder.CloseComponent();
        }
    }
}
