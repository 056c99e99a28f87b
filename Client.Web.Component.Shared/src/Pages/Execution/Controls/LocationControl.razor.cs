/*
 * Renders a GPS location control made of a prompt and a clickable card that shows the view model's
 * text and its current location. While the model is busy, an overlay with a spinner covers the
 * card and the cursor changes to default. A click on the card reports focus and then asks the view
 * model for a GPS update, unless a request is already busy.
 */
using Client.ViewModels.Controls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Shared.Gps;
using ElbeRix.Framework.Util;
using SkiaSharp;
using SkiaSharp.Views.Blazor;

namespace Client.Web.Component.Shared.Pages.Execution.Controls
{
    public class LocationControl : BaseControl<GpsViewModel>
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            if (!TryGetViewModel(out var model)) {
                return;
            }
            builder.OpenComponent<ControlPrompt>(0);
            builder.AddComponentParameter(1, "Prompt", model.Prompt);
            builder.CloseComponent();
            builder.OpenComponent<MudPaper>(2);
            builder.AddComponentParameter(3, "Elevation", 0);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(paper => {
                paper.OpenComponent<MudCard>(5);
                paper.AddComponentParameter(6, "Style", CardStyle(model));
                paper.AddComponentParameter(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LocationClicked));
                paper.AddComponentParameter(8, "tabindex", "0");
                paper.AddComponentParameter(9, "Class", "locationContainer");
                paper.AddAttribute(10, "ChildContent", (RenderFragment)(card => {
                    card.OpenComponent<MudCardContent>(11);
                    card.AddAttribute(12, "ChildContent", (RenderFragment)(content => {
                        content.OpenElement(13, "p");
                        content.AddContent(14, model.Text);
                        content.CloseElement();
                        content.OpenElement(15, "p");
                        content.AddContent(16, LocationText(model));
                        content.CloseElement();
                    }));
                    card.CloseComponent();
                    card.OpenComponent<MudOverlay>(17);
                    // The overlay is absolutely positioned and the card's style sets position:
                    // relative, so the overlay covers only the card.
                    card.AddComponentParameter(18, "Visible", model.Busy);
                    card.AddComponentParameter(19, "DarkBackground", true);
                    card.AddComponentParameter(20, "Absolute", true);
                    card.AddAttribute(21, "ChildContent", (RenderFragment)(overlay => {
                        overlay.OpenComponent<MudProgressCircular>(22);
                        overlay.AddComponentParameter(23, "Color", Color.Primary);
                        overlay.AddComponentParameter(24, "Indeterminate", true);
                        overlay.CloseComponent();
                    }));
                    card.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// For example, a busy model gives "position: relative; cursor: default;", and an idle one
        /// gives "cursor: pointer".
        /// </summary>
        private string CardStyle(GpsViewModel model) => $"position: relative; cursor: {MousePointer(model)};";

        private string MousePointer(GpsViewModel model) => model.Busy ? "default" : "pointer";

        private void LocationClicked() {
            // Focus is reported before the busy check, so it is reported even when no update is
            // requested.
            ControlFocused();
            TryGetViewModel().IfSome(model => {
                // Skipping the request while busy stops repeated clicks from starting overlapping
                // GPS updates.
                if (!model.Busy) {
                    model.RequestGpsUpdate();
                }
            });
        }

        private string LocationText(GpsViewModel model) {
            // When Location holds a value, its ToString text is shown; otherwise the dashed
            // placeholder is shown.
            return model.Location
                .Select(loc => loc.ToString())
                .Otherwise(() => "Lat: --.--, Long: --.--");
        }
    }
}
