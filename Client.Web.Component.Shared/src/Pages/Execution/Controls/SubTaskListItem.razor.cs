/*
 * Renders a sub-task entry as an outlined button showing an icon in the theme color, a bold title,
 * optional pill chips and a completion icon, and opens the sub-task when clicked. Opening records
 * the item's Identity in the injected ISubTaskItemState, calls the view model's OnOpen, then
 * raises the OnOpen callback to the parent. After each render, if the state lists the Identity but
 * marks it not visible, the control makes it visible and calls the view model's OnOpen, so the
 * entry opens without a click. The disabled state comes from the view model's IsEnabled: a
 * disabled item gets the completed CSS class, disabled chips and the icon.
 */
using Client.ViewModels.Controls;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Services;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Impl;
using ElbeRix.Framework.Util;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

public class SubTaskListItemControl : BaseControl<SubTaskListItemViewModel>
{
    /// <summary>
    /// Raised after the view model's OnOpen when the item is clicked. SetParametersAsync also
    /// copies it explicitly.
    /// </summary>
    [Parameter]
    public EventCallback OnOpen { get; set; }

    [Inject]
    private IColorHelper ColorHelper { get; set; }
    [Inject]
    private ISubTaskItemState SubTaskItemState { get; set; }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if (TryGetViewModel(out var model))
        {
            __builder.OpenComponent<MudBlazor.MudButton>(0);
            // The class depends on IsDisabled: disabled gives "subtaskItemButton
            // subTaskStatusCompleted", enabled gives "subtaskItemButton subTaskStatusOtherwise".
            __builder.AddComponentParameter(1, "Class", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(IsTaskCompleted(IsDisabled)));
            __builder.AddComponentParameter(2, "Variant", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Variant>((MudBlazor.Variant)MudBlazor.Variant.Outlined));
            // The MouseEventArgs is discarded; OnClick needs only the model captured from this
            // render.
            __builder.AddComponentParameter(3, "OnClick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, new System.Action<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((Microsoft.AspNetCore.Components.Web.MouseEventArgs _) =>
            {
                OnClick(model);
            }
            )
            )));
            // IsDisabled is evaluated again for each use in the tree, and each evaluation calls
            // TryGetViewModel.
            __builder.AddComponentParameter(4, "Disabled", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(IsDisabled));
            __builder.AddComponentParameter(5, "onfocus", (object)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>((object)this, new System.Action(ControlFocused)));
            __builder.AddAttribute(6, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
            {
                __builder2.OpenElement(7, "div");
                __builder2.AddAttribute(8, "style", "display: flex;");
                __builder2.OpenElement(9, "div");
                __builder2.AddAttribute(10, "class", "subTaskListItemContainer");
                __builder2.OpenElement(11, "div");
                __builder2.AddAttribute(12, "style", "display: flex; align-items: center;");
                __builder2.AddAttribute(13, "class", "subtaskTextContainer");
                __builder2.OpenElement(14, "div");
                __builder2.AddAttribute(15, "class", "subTaskIconContainer");
                // The icon's background and contrasting foreground both come from the theme color;
                // see SubtaskIconContainerStyle.
                __builder2.AddAttribute(16, "style", SubtaskIconContainerStyle(model));
                __builder2.OpenElement(17, "div");
                __builder2.AddAttribute(18, "class", "applicationListItemIcon");
                __builder2.OpenComponent<IconComponent>(19);
                __builder2.AddComponentParameter(20, "Icon", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(model.Icon));
                __builder2.AddComponentParameter(21, "Size", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(38));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(22, "\r\n                    ");
                __builder2.OpenElement(23, "div");
                __builder2.AddAttribute(24, "class", "subtaskTextContainer");
                __builder2.AddAttribute(25, "style", "width: 100%;");
                __builder2.OpenComponent<MudBlazor.MudText>(26);
                __builder2.AddComponentParameter(27, "Typo", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>((MudBlazor.Typo)MudBlazor.Typo.body1));
                __builder2.AddComponentParameter(28, "Style", (object)"text-align: left; font-weight: bold; margin-left: 4px;");
                __builder2.AddAttribute(29, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3) =>
                {
                    __builder3.AddContent(30, model.Title);
                }
                )
                );
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                // The pill container is emitted only for a non-null, non-empty Pills sequence.
                if (model.Pills != null && model.Pills.Any())
                {
                    __builder2.OpenElement(31, "div");
                    __builder2.AddAttribute(32, "class", "subtaskListItemPillContainer");
                    foreach (var pill in model.Pills)
                    {
                        __builder2.OpenComponent<MudBlazor.MudChip<string>>(33);
                        __builder2.AddComponentParameter(34, "Variant", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<MudBlazor.Variant>>(new System.Nullable<MudBlazor.Variant>(Variant.Outlined)));
                        __builder2.AddComponentParameter(35, "Class", (object)"chipContentOverflow");
                        __builder2.AddComponentParameter(36, "Disabled", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(IsDisabled));
                        // tabindex -1 keeps the chips out of the keyboard tab order, so focus goes
                        // to the button.
                        __builder2.AddComponentParameter(37, "tabindex", (object)"-1");
                        __builder2.AddAttribute(38, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3) =>
                        {
                            __builder3.OpenComponent<MudBlazor.MudText>(39);
                            __builder3.AddComponentParameter(40, "Typo", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>((MudBlazor.Typo)Typo.body2));
                            __builder3.AddComponentParameter(41, "Class", (object)"textOverflowStyleOneRow");
                            __builder3.AddAttribute(42, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder4) =>
                            {
                                __builder4.AddContent(43, pill);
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
                }
                __builder2.CloseElement();
                __builder2.AddMarkupContent(44, "\r\n            ");
                __builder2.OpenElement(45, "div");
                // min-width 22px keeps space on the right whether or not the completion icon is
                // shown.
                __builder2.AddAttribute(46, "style", "display: flex; margin-left: auto; min-width: 22px; align-items: center;");
                // The inline SVG path icon is tied to IsDisabled; this control has no separate
                // completion flag.
                if (IsDisabled)
                {
                    __builder2.OpenComponent<MudBlazor.MudIcon>(47);
                    __builder2.AddComponentParameter(48, "Icon", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(@"<path d=""M0 0h24v24H0V0z"" fill=""none""/><path d=""M9 16.17L5.53 12.7c-.39-.39-1.02-.39-1.41 0-.39.39-.39 1.02 0 1.41l4.18 4.18c.39.39 1.02.39 1.41 0L20.29 7.71c.39-.39.39-1.02 0-1.41-.39-.39-1.02-.39-1.41 0L9 16.17z""/>"));
                    __builder2.AddComponentParameter(49, "Style", (object)"margin-left: auto");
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
    /// Copies OnOpen out of the incoming parameters when it is supplied, then passes all parameters
    /// to the base implementation. If OnOpen is absent, this step leaves the current value
    /// unchanged.
    /// </summary>
    public override Task SetParametersAsync(ParameterView parameters)
    {
        if (parameters.TryGetValue<EventCallback>(nameof(OnOpen), out var onOpen))
        {
            OnOpen = onOpen;
        }

        return base.SetParametersAsync(parameters);
    }

    /// <summary>
    /// Reports focus first, then opens the sub-task. A disabled button never reaches this point
    /// because its Disabled parameter is set.
    /// </summary>
    private void OnClick(SubTaskListItemViewModel model)
    {
        ControlFocused();

        OpenSubTaskList(model);
    }

    private void OpenSubTaskList(SubTaskListItemViewModel model)
    {
        // Adds the Identity to the shared state before the view model and the parent are notified,
        // so an OnAfterRender caused by those calls already finds the entry.
        SubTaskItemState.Add(model.Identity, true, 0);
        model.OnOpen();
        OnOpen.InvokeAsync();
    }

    protected override void OnAfterRender(bool firstRender)
    {
        // Runs only when a model exists, its Identity is not Guid.Empty, and the state contains
        // that Identity but marks it not visible. Visibility is set before OnOpen is called, so
        // later renders fail the IsVisible test, and OnOpen runs once per entry until visibility
        // is changed elsewhere.
        if (TryGetViewModel(out var model) && model.Identity != Guid.Empty && SubTaskItemState.Contains(model.Identity) && !SubTaskItemState.IsVisible(model.Identity))
        {
            SubTaskItemState.SetVisibility(model.Identity, true);
            model.OnOpen();
        }

        base.OnAfterRender(firstRender);
    }

    /// <summary>
    /// Disabled is the negation of IsEnabled. With no view model it falls back to false, so the
    /// item counts as enabled.
    /// </summary>
    private bool IsDisabled => TryGetViewModel().Select(model => !model.IsEnabled).Otherwise(false);

    /// <summary>
    /// The call site passes IsDisabled: true selects subTaskStatusCompleted and false selects
    /// subTaskStatusOtherwise, each after the shared subtaskItemButton class.
    /// </summary>
    private string IsTaskCompleted(bool isCompleted)
    {
        return isCompleted ? $"subtaskItemButton subTaskStatusCompleted" : $"subtaskItemButton subTaskStatusOtherwise";
    }

    /// <summary>
    /// ToWebColor is applied twice to the same theme code: once for the background, and once as
    /// input to GetContrastRgbColor for the foreground color. A fixed 8px right margin separates
    /// the icon from the title.
    /// </summary>
    private string SubtaskIconContainerStyle(SubTaskListItemViewModel model)
    {
        return $"background-color: {model.ThemeColorCode.ToWebColor()}; color: {ColorHelper.GetContrastRgbColor(model.ThemeColorCode.ToWebColor())}; margin-right: 8px;";
    }
}
