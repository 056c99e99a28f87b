/*
 * Renders a field as two stacked MudText blocks: the prompt in subtitle2 typography and, beneath
 * it, the value, whose typography GetTypo picks from the model's BigText flag. Nothing is rendered
 * while TryGetViewModel yields no model.
 */
using Client.ViewModels.Controls;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Impl;
using Microsoft.AspNetCore.Components;
using Client.Web.Component.Shared.Misc;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

public class RecordField : BaseControl<RecordFieldViewModel>
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if (TryGetViewModel(out var model))
        {
            __builder.OpenComponent<MudBlazor.MudText>(0);
            __builder.AddComponentParameter(1, "Typo", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>((MudBlazor.Typo)MudBlazor.Typo.subtitle2));
            __builder.AddAttribute(2, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
            {
                __builder2.AddContent(3, model.Prompt);
            }
            )
            );
            __builder.CloseComponent();
            __builder.AddMarkupContent(4, "\r\n    ");
            __builder.OpenComponent<MudBlazor.MudText>(5);
            // Only the value text changes size; the prompt above always uses subtitle2.
            __builder.AddComponentParameter(6, "Typo", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>(GetTypo(model)));
            __builder.AddAttribute(7, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
            {
                __builder2.AddContent(8, model.Value);
            }
            )
            );
            __builder.CloseComponent();
        }
    }

    /// <summary>
    /// Only an explicit false for BigText keeps the value at body1. Any other value returns h6, so
    /// the value becomes a heading-sized line.
    /// </summary>
    private Typo GetTypo(RecordFieldViewModel model)
    {
        if (model.BigText == false)
        {
            return Typo.body1;
        }

        return Typo.h6;
    }


}
