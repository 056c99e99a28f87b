/*
 * Renders the header of an inline sub-task: a square in the model's theme color holding the
 * model's icon, the title beside it, and a row of chips for any pills. The theme color is
 * converted with ToWebColor and used twice: as the square's background, and, through
 * IColorHelper.GetContrastRgbColor, as the icon's foreground color. The header has no click
 * handling and renders nothing without a view model.
 */
using Client.ViewModels.Controls;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

public class SubTaskInlineHeaderControl : BaseControl<SubTaskInlineHeaderViewModel>
{
    [Inject]
    private IColorHelper ColorHelper { get; set; }

     protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
{
    if (TryGetViewModel(out var model))
{
    __builder.OpenElement(0, "div");
    __builder.AddAttribute(1, "class", "subTaskInlineHeaderContainer");
    __builder.OpenElement(2, "div");
    __builder.AddAttribute(3, "class", "subTaskInlineHeaderInnerContainer");
    __builder.OpenElement(4, "div");
    __builder.AddAttribute(5, "class", "subTaskIconContainer");
    // ToWebColor is called separately here and on the inner div with the same theme code, so the
    // background and its contrast color come from one source.
    __builder.AddAttribute(6, "style", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(GetSubTaskBackgroundStyle(model.ThemeColorCode.ToWebColor())));
    __builder.OpenElement(7, "div");
    __builder.AddAttribute(8, "style", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(GetSubTaskIconStyle(model.ThemeColorCode.ToWebColor())));
    __builder.AddAttribute(9, "class", "applicationListItemIcon");
    __builder.OpenComponent<IconComponent>(10);
    // The icon size is fixed at 38, the same as in the list item control.
    __builder.AddComponentParameter(11, "Icon", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(model.Icon));
    __builder.AddComponentParameter(12, "Size", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(38));
    __builder.CloseComponent();
    __builder.CloseElement();
    __builder.CloseElement();
    __builder.AddMarkupContent(13, "\r\n            ");
    __builder.OpenElement(14, "div");
    __builder.AddAttribute(15, "class", "subtaskTextContainer");
    __builder.OpenComponent<MudBlazor.MudText>(16);
    __builder.AddComponentParameter(17, "Typo", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>((MudBlazor.Typo)MudBlazor.Typo.body1));
    __builder.AddComponentParameter(18, "Class", (object)"subTaskText");
    __builder.AddAttribute(19, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
    {
        __builder2.AddContent(20, model.Title);
    }
    )
    );
    __builder.CloseComponent();
    __builder.CloseElement();
    __builder.CloseElement();
    // The pill row is left out entirely when Pills is null or empty, so no empty div enters the
    // layout.
    if (model.Pills != null && model.Pills.Any())
{
    __builder.OpenElement(21, "div");
    // flex: 0 0 100% gives the pill row the full width of the flex line, with no grow or shrink.
    __builder.AddAttribute(22, "style", "flex: 0 0 100%;");
    foreach (var pill in model.Pills)
{
    __builder.OpenComponent<MudBlazor.MudChip<string>>(23);
    __builder.AddComponentParameter(24, "Variant", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<MudBlazor.Variant>>(new System.Nullable<MudBlazor.Variant>(Variant.Outlined)));
    __builder.AddComponentParameter(25, "Size", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<MudBlazor.Size>>(new System.Nullable<MudBlazor.Size>(Size.Small)));
    __builder.AddComponentParameter(26, "Class", (object)"subTaskChipContentOverflow");
    // tabindex -1 keeps the chips out of the keyboard tab order.
    __builder.AddComponentParameter(27, "tabindex", (object)"-1");
    __builder.AddAttribute(28, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
    {
        __builder2.OpenComponent<MudBlazor.MudText>(29);
        __builder2.AddComponentParameter(30, "Typo", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>((MudBlazor.Typo)Typo.body2));
        __builder2.AddAttribute(31, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3) =>
        {
            __builder3.AddContent(32, pill);
        }
        )
        );
        __builder2.CloseComponent();
    }
    )
    );
    __builder.CloseComponent();
}
    __builder.CloseElement();
}
    __builder.CloseElement();
}
    }

    /// <summary>
    /// Inserts the color string as it is; whatever ToWebColor returned goes straight into the
    /// style.
    /// </summary>
    private string GetSubTaskBackgroundStyle(string color)
{
    return $"background-color: {color};";
}

    /// <summary>
    /// Uses the injected ColorHelper. This runs during BuildRenderTree, so injection must have
    /// happened before the first render.
    /// </summary>
    private string GetSubTaskIconStyle(string color)
{
    return $"color: {ColorHelper.GetContrastRgbColor(color)}";
}
}
