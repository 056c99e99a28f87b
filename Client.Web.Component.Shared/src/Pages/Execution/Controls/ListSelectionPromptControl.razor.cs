/*
 * Renders the view model's Text through ControlPrompt, and renders nothing when TryGetViewModel
 * yields no model.
 */
using Client.ViewModels.Controls;
using Microsoft.AspNetCore.Components.Rendering;

namespace Client.Web.Component.Shared.Pages.Execution.Controls
{
    public class ListSelectionPromptControl : BaseControl<ListSelectionPromptViewModel>
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            if (TryGetViewModel(out var model)) {
                builder.OpenComponent<ControlPrompt>(0);
                builder.AddComponentParameter(1, "Prompt", model.Text);
                builder.CloseComponent();
            }
        }
    }
}
