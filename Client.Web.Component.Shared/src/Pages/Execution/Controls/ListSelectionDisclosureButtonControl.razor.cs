/*
 * Renders a list-selection entry as an outlined button that shows the model's text, an optional
 * detail line with a colored bar, and a trailing icon. A click first reports the control as
 * focused and then calls the view model's Click, and losing focus is reported through
 * ControlBlurred. When the control is asked to take focus, it scrolls into view before focusing.
 */
using System.Dynamic;
using System.Threading.Tasks;
using Client.Shared.Composition;
using Client.ViewModels.Controls;
using Client.Web.Component.Shared.Misc;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Execution.Controls
{
    public class ListSelectionDisclosureButtonControl
        : BaseControl<ListSelectionDisclosureButtonViewModel>
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (TryGetViewModel(out var model))
            {
                __builder.OpenComponent<MudBlazor.MudButton>(0);
                // The button carries the control id as its element id.
                __builder.AddComponentParameter(1, "id", (object) model.ControlId.ToString());
                __builder.AddComponentParameter(2, "Class", (object) "listSelectionDisclosureButton");
                __builder.AddComponentParameter(3, "Variant", (object) MudBlazor.Variant.Outlined);
                // The lambda captures this render's model, so a click acts on the view model that
                // was displayed.
                __builder.AddComponentParameter(4, "OnClick", (object) EventCallback.Factory.Create<MouseEventArgs>(this, () => this.Clicked(model)));
                __builder.AddComponentParameter(5, "onblur", (object) EventCallback.Factory.Create<FocusEventArgs>(this, this.ControlBlurred));
                __builder.AddAttribute(6, "ChildContent", (RenderFragment) (__builder2 =>
                {
                    __builder2.OpenElement(7, "div");
                    __builder2.AddAttribute(8, "style", "cursor: pointer; width: 100%; display: flex; align-items: center");
                    // The color bar is drawn only when there is detail text and the model has a
                    // color; a color without detail text draws nothing.
                    if (!string.IsNullOrWhiteSpace(model.DetailText) && model.ItemColor.TryGetValue(out var color))
                    {
                        __builder2.OpenElement(9, "div");
                        __builder2.AddAttribute(10, "style", (object) this.ListSelectionItemStyle(color));
                        __builder2.CloseElement();
                    }
                    __builder2.OpenElement(11, "div");
                    __builder2.AddAttribute(12, "style", "margin-right: auto");
                    __builder2.OpenComponent<MudBlazor.MudText>(13);
                    __builder2.AddComponentParameter(14, "Typo", (object) MudBlazor.Typo.body1);
                    __builder2.AddComponentParameter(15, "Style", (object) "text-align: left;");
                    __builder2.AddAttribute(16, "ChildContent", (RenderFragment) (__builder3 => __builder3.AddContent(17, model.Text)));
                    __builder2.CloseComponent();
                    // Detail text, when present, appears as a smaller second line under the main
                    // text in the same left-hand block.
                    if (!string.IsNullOrWhiteSpace(model.DetailText))
                    {
                        __builder2.OpenComponent<MudBlazor.MudText>(18);
                        __builder2.AddComponentParameter(19, "Typo", (object) MudBlazor.Typo.body2);
                        __builder2.AddComponentParameter(20, "Style", (object) "text-align: left;");
                        __builder2.AddAttribute(21, "ChildContent", (RenderFragment) (__builder3 => __builder3.AddContent(22, model.DetailText)));
                        __builder2.CloseComponent();
                    }
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(23, "\r\n            ");
                    __builder2.OpenElement(24, "div");
                    __builder2.AddAttribute(25, "style", "margin-left: auto; line-height: 0");
                    __builder2.OpenComponent<MudBlazor.MudIcon>(26);
                    // The icon is supplied as inline SVG path markup rather than a named icon.
                    __builder2.AddComponentParameter(27, "Icon", (object) "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M7.41 8.59 12 13.17l4.59-4.58L18 10l-6 6-6-6 1.41-1.41z\"/>");
                    __builder2.AddComponentParameter(28, "Class", (object) "listSelectionDisclosureButtonIcon");
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }));
                __builder.CloseComponent();
            }
        }

        /// <summary>
        /// Builds a 5px-wide, 42px-high bar with slightly rounded corners, colored with the web
        /// form of the ColorCode produced by ToWebColor.
        /// </summary>
        private string ListSelectionItemStyle(ColorCode color) =>
            $"height: 42px; width: 5px; margin-right: 8px; background-color: {color.ToWebColor()}; border-radius: 1px";

        /// <summary>
        /// Scrolling comes first, so the control is in view when focus lands on it.
        /// </summary>
        protected override async ValueTask TakeFocus() 
        {
            await ScrollToControlAsync();
            await FocusControlAsync();
        }

        /// <summary>
        /// ControlFocused runs before Click, so the base class records focus on this control before
        /// the view model acts on the click.
        /// </summary>
        private void Clicked(ListSelectionDisclosureButtonViewModel model)
        {
            ControlFocused();
            model.Click();
        }
    }
}
