/*
 * Renders only the view model's prompt through ControlPrompt, with no other content or behaviour,
 * and renders nothing while no view model is available.
 */
using Client.ViewModels.Controls;
using Microsoft.AspNetCore.Components.Rendering;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

public partial class ListPresentationPromptControl : BaseControl<ListPresentationPromptViewModel>
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (TryGetViewModel(out var model))
        {
            __builder.OpenComponent<ControlPrompt>(0);
            __builder.AddComponentParameter(1, "Prompt", model!.Prompt);
            __builder.CloseComponent();
        }
    }
}
