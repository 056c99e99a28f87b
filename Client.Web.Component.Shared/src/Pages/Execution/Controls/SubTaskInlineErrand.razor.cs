/*
 * Renders a sub-task errand as an outlined MudButton. Its body shows the errand's title and one
 * chip per blurb, and on the right a completion icon and an optional remove button. Completion
 * drives several things at once: the button is disabled and tinted grey, the chips are disabled,
 * the content column narrows to 90% and the icon appears. A click first reports focus through
 * ControlFocused and then calls Open on the view model; the remove button calls the view model's
 * Remove directly. Nothing is rendered unless a view model with a non-null Errand is available.
 */
using Client.ViewModels;
using Client.ViewModels.Controls;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Impl;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

public class SubTaskInlineErrandControl : BaseControl<SubTaskInlineErrandViewModel>
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
{
    // Errand is dereferenced throughout the tree, so a missing errand leaves the component empty
    // instead of failing during render.
    if (TryGetViewModel(out var model) && model.Errand != null)
{
    __builder.OpenComponent<MudBlazor.MudButton>(0);
    __builder.AddComponentParameter(1, "Class", (object)"subtaskItemButton");
    __builder.AddComponentParameter(2, "Variant", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Variant>((MudBlazor.Variant)MudBlazor.Variant.Outlined));
    // The background is #f5f5f5 for a completed errand and none otherwise. IsCompleted is called
    // again for each use below, so every part reads the errand's state at render time.
    __builder.AddComponentParameter(3, "Style", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(SubTaskItemContainerStyle(model.Errand.IsCompleted())));
    // The lambda captures the model from this render, so a click opens the errand that was current
    // when the tree was built.
    __builder.AddComponentParameter(4, "OnClick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, new System.Action(() => OnClick(model)))));
    // A completed errand disables the button, so OnClick is not raised for it.
    __builder.AddComponentParameter(5, "Disabled", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(model.Errand.IsCompleted()));
    // Focus on the button is reported through ControlFocused, separately from the click path.
    __builder.AddComponentParameter(6, "onfocus", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>((object)this, new System.Action(ControlFocused)));
    __builder.AddAttribute(7, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
    {
        __builder2.OpenElement(8, "div");
        __builder2.AddAttribute(9, "style", "display: flex");
        __builder2.OpenElement(10, "div");
        // The content column is 90% wide for a completed errand and 100% otherwise.
        __builder2.AddAttribute(11, "style", SubTaskItemContentStyle(model.Errand.IsCompleted()));
        __builder2.OpenElement(12, "div");
        __builder2.AddAttribute(13, "style", "display: flex; align-items: center;");
        __builder2.AddAttribute(14, "class", "subtaskTextContainer");
        __builder2.OpenComponent<MudBlazor.MudText>(15);
        __builder2.AddComponentParameter(16, "Typo", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>((MudBlazor.Typo)MudBlazor.Typo.body1));
        __builder2.AddComponentParameter(17, "Style", (object)"text-align: left; font-weight: bold; width: 100%");
        __builder2.AddAttribute(18, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3) =>
        {
            __builder3.AddContent(19, model.Errand.Title());
        }
        )
        );
        __builder2.CloseComponent();
        __builder2.CloseElement();
        __builder2.AddMarkupContent(20, "\r\n                ");
        __builder2.OpenElement(21, "div");
        // Adds one chip per blurb. Each blurb is a pair shown as "Item1: Item2", so ("Due",
        // "Friday") appears as "Due: Friday". An empty sequence leaves this div empty.
        foreach (var blurb in model.Errand.Blurbs())
        {
        __builder2.OpenComponent<MudBlazor.MudChip<string>>(22);
        __builder2.AddComponentParameter(23, "Variant", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<MudBlazor.Variant>>(new System.Nullable<MudBlazor.Variant>(Variant.Outlined)));
        __builder2.AddComponentParameter(24, "Class", (object)"subTaskChipContentOverflow");
        __builder2.AddComponentParameter(25, "Disabled", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(model.Errand.IsCompleted()));
        // tabindex -1 takes the chips out of the keyboard tab order, so tabbing lands on the
        // button instead.
        __builder2.AddComponentParameter(26, "tabindex", (object)"-1");
        __builder2.AddAttribute(27, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3) =>
        {
            __builder3.OpenComponent<MudBlazor.MudText>(28);
            __builder3.AddComponentParameter(29, "Typo", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>((MudBlazor.Typo)Typo.body2));
            __builder3.AddComponentParameter(30, "Class", (object)"textOverflowStyleOneRow");
            __builder3.AddAttribute(31, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder4) =>
            {
                __builder4.AddContent(32, blurb.Item1);
                __builder4.AddContent(33, ": ");
                __builder4.AddContent(34, blurb.Item2);
            }
            )
            );
            __builder3.CloseComponent();
        }
        )
        );
        __builder2.CloseComponent();
        }
        __builder2.CloseElement();
        __builder2.CloseElement();
        __builder2.AddMarkupContent(35, "\r\n            ");
        __builder2.OpenElement(36, "div");
        __builder2.AddAttribute(37, "style", "display: flex; margin-left: auto; align-items: center;");
        // The inline SVG path is passed as the icon markup and is shown only for completed
        // errands.
        if (model.Errand.IsCompleted())
        {
        __builder2.OpenComponent<MudBlazor.MudIcon>(38);
        __builder2.AddComponentParameter(39, "Icon", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(@"<path d=""M0 0h24v24H0V0z"" fill=""none""/><path d=""M9 16.17L5.53 12.7c-.39-.39-1.02-.39-1.41 0-.39.39-.39 1.02 0 1.41l4.18 4.18c.39.39 1.02.39 1.41 0L20.29 7.71c.39-.39.39-1.02 0-1.41-.39-.39-1.02-.39-1.41 0L9 16.17z""/>"));
        __builder2.AddComponentParameter(40, "Style", (object)"margin-left: auto");
        __builder2.CloseComponent();
        }
        // The remove button depends only on IsRemovable, not on completion. It sits inside the
        // main button, and z-index 3 lifts it above the surrounding content. Its OnClick calls
        // model.Remove.
        if (model.Errand.IsRemovable())
        {
        __builder2.OpenComponent<MudBlazor.MudIconButton>(41);
        __builder2.AddComponentParameter(42, "Icon", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(@"<path d=""M0 0h24v24H0V0z"" fill=""none""/><path d=""M16 9v10H8V9h8m-1.5-6h-5l-1 1H5v2h14V4h-3.5l-1-1zM18 7H6v12c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7z""/>"));
        __builder2.AddComponentParameter(43, "Edge", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Edge>((MudBlazor.Edge)Edge.Start));
        __builder2.AddComponentParameter(44, "Style", (object)"z-index: 3; margin-left: 4px;");
        __builder2.AddComponentParameter(45, "OnClick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, new System.Action(model.Remove))));
        __builder2.CloseComponent();
        }
        __builder2.CloseElement();
        __builder2.CloseElement();
    }
    )
    );
    __builder.CloseComponent();
}
    }

    /// <summary>
    /// Reports focus before opening, so ControlFocused always runs ahead of the view model's Open.
    /// </summary>
    private void OnClick(SubTaskInlineErrandViewModel model)
    {
        ControlFocused();

        model.Open();
    }

    /// <summary>
    /// A completed errand yields "display: block; background-color: #f5f5f5;". Otherwise the value
    /// is background-color: none.
    /// </summary>
    private string SubTaskItemContainerStyle(bool isCompleted)
    {
        return $"display: block; background-color: {(isCompleted ? "#f5f5f5" : "none")};";
    }

    /// <summary>
    /// A completed errand yields "display: block; width: 90%"; otherwise the width is 100%.
    /// </summary>
    private string SubTaskItemContentStyle(bool isCompleted)
    {
        return $"display: block; width: {(isCompleted ? "90%" : "100%")}";
    }
}
