/*
 * Shows a binary option model as a two-choice MudBlazor radio group. The group's value is bound to
 * SelectedOption, and a pick writes straight back to the model. Both radios report focus through
 * ControlFocused, which forwards it to the model. When the model asks for focus, the control
 * scrolls to its element and then focuses the input inside it.
 */
#nullable enable
namespace Client.Web.Component.Shared.Pages.Execution.Controls;

using System;
using System.Threading.Tasks;
using Client.ViewModels.Controls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

public class BinaryControl : BaseControl<BinaryOptionViewModel>
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // If ViewModel is not a BinaryOptionViewModel, the component renders nothing.
        if (TryGetViewModel(out var model))
        {
            __builder.OpenComponent<MudBlazor.MudRadioGroup<Client.ViewModels.Controls.Options>>(0);
            __builder.AddComponentParameter(1, "Value", (object?)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Client.ViewModels.Controls.Options>(model.SelectedOption));
            // The callback is created with this component as receiver, so Blazor re-renders it
            // after OptionChanged runs.
            __builder.AddComponentParameter(2, "ValueChanged", (object?)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Client.ViewModels.Controls.Options>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Client.ViewModels.Controls.Options>((object?)this, (Action<global::Client.ViewModels.Controls.Options>)delegate(Options option)
            {
                OptionChanged(model, option);
            })));
            __builder.AddAttribute(3, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder2) =>
            {
                // Only the first radio receives the control's id text, which is the id the base
                // class's scroll and focus helpers look up. Its value is OptionOne and its label
                // is the model's OptionOne text.
                __Blazor.Client.Web.Component.Shared.Pages.Execution.Controls.BinaryControl.TypeInference.CreateMudRadio_0<Client.ViewModels.Controls.Options>(__builder2, 4, 5, ((ControlViewModel)model).ControlId.ToString(), 6, MudBlazor.Color.Primary, 7, MudBlazor.Color.Default, 8, Options.OptionOne, 9, "binaryControlRadioButton", 10, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>((object?)this, new Action(ControlFocused)), 11, (__builder3) =>
                {
                    __builder3.AddContent(12, model.OptionOne);
                });
                __builder2.AddMarkupContent(13, "\r\n        ");
                // The second radio carries value OptionTwo and the model's OptionTwo text as its
                // label.
                __Blazor.Client.Web.Component.Shared.Pages.Execution.Controls.BinaryControl.TypeInference.CreateMudRadio_1<Client.ViewModels.Controls.Options>(__builder2, 14, 15, MudBlazor.Color.Primary, 16, MudBlazor.Color.Default, 17, Options.OptionTwo, 18, "binaryControlRadioButton", 19, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>((object?)this, new Action(ControlFocused)), 20, (__builder3) =>
                {
                    __builder3.AddContent(21, model.OptionTwo);
                });
            }));
            __builder.CloseComponent();
        }
    }

    private static void OptionChanged(BinaryOptionViewModel model, Options option)
    {
        model.SelectedOption = option;
    }

    protected override async ValueTask TakeFocus()
    {
        await ScrollToControlAsync();
        // Scrolls first so the element is in view, then focuses the input under the element with
        // the control id.
        await FocusControlChildInputAsync();
    }
}
