/*
 * Renders a single step button from a UserStepButtonViewModel. It is filled when the model is the
 * default and outlined otherwise. Its colors come from the model's button color, using a
 * contrasting text color when filled. A view model change sets a flag, and after the next render
 * the button scrolls into view and takes focus if the model asks for refocus.
 */
using Client.ViewModels;
using Client.ViewModels.Controls;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

public class UserStepButton : BaseControl<UserStepButtonViewModel>
{
    [Inject] private IColorHelper ColorHelper { get; set; }
    /// <summary>
    /// Set by ViewModelChanged and only cleared once focus is actually taken; while
    /// ShouldControlRefocus stays false it remains set, so a later render can still refocus.
    /// </summary>
    private bool _modelChanged;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (TryGetViewModel(out var model))
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "user-step-buttons");

            __builder.OpenComponent<MudButton>(2);
            __builder.AddComponentParameter(3, "id", (object)model.ControlId);
            __builder.AddComponentParameter(4, "Variant", ButtonVariant(model));
            __builder.AddComponentParameter(5, "Disabled", IsDisabled(model));
            __builder.AddComponentParameter(6, "Style", ButtonColorStyling(model));
            __builder.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, model.Click));
            __builder.AddComponentParameter(8, "Class", "user-step-button");
            __builder.AddAttribute(9, "ChildContent", (RenderFragment)(__builder2 =>
            {
                __builder2.AddContent(10, model.Text);
            }));
            __builder.CloseComponent();

            __builder.CloseElement();
        }
    }

    /// <summary>
    /// Focus is done after rendering so the button element exists in the page when scrolling and
    /// focusing run.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (_modelChanged)
        {
            if (TryGetViewModel(out var model) && model.ShouldControlRefocus)
            {
                _modelChanged = false;
                await TakeFocus();
            }
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Scrolls before focusing so the button is visible when it receives focus.
    /// </summary>
    protected override async ValueTask TakeFocus()
    {
        await ScrollToControlAsync("");
        await FocusControlAsync("");
    }

    protected override void ViewModelChanged(UserStepButtonViewModel model)
    {
        _modelChanged = true;
    }

    private bool IsDisabled(UserStepButtonViewModel model) => !model.Enabled;

    private Variant ButtonVariant(UserStepButtonViewModel model)
    {
        return model.IsDefault ? Variant.Filled : Variant.Outlined;
    }

    /// <summary>
    /// Example: a default button yields a background in the button color plus a contrast text
    /// color; a non-default one yields a border and text both in the button color.
    /// </summary>
    private string ButtonColorStyling(UserStepButtonViewModel model)
    {
        return BackgroundOrBorderStyling(model) + TextColorStyling(model);
    }

    private string BackgroundOrBorderStyling(UserStepButtonViewModel model)
    {
        return model.IsDefault ? $"background-color: {model.ButtonColor.ToWebColor()}; " : $"border-color: {model.ButtonColor.ToWebColor()}; ";
    }

    private string TextColorStyling(UserStepButtonViewModel model)
    {
        return model.IsDefault
            ? $"color: {ColorHelper.GetContrastRgbColor(model.ButtonColor.ToWebColor())};"
            : $"color: {model.ButtonColor.ToWebColor()};";
    }
}
