/*
 * Shows the model's prompt above a ListPresentationControl that renders the rows of the same view
 * model, each in its own styled container, and renders nothing while no view model is available.
 */
using Client.ViewModels.Controls;
using Microsoft.AspNetCore.Components.Rendering;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

public partial class ListPresentationGroupedListControl : BaseControl<ListPresentationListViewModel>
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (TryGetViewModel(out var model))
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "controlPromptGroupedList");
            __builder.OpenComponent<ControlPrompt>(2);
            __builder.AddComponentParameter(3, "Prompt", model!.Prompt);
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(4, "\r\n    ");
            __builder.OpenElement(5, "div");
            __builder.AddAttribute(6, "class", "listPresentationLayout");
            __builder.OpenComponent<ListPresentationControl>(7);
            // The same model is passed on, cast to ControlViewModel, so the prompt and the inner
            // list share one view model.
            __builder.AddComponentParameter(8, "ViewModel", (ControlViewModel)model);
            __builder.CloseComponent();
            __builder.CloseElement();
        }
    }
}
