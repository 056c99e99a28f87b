/*
 * Shows the view model's Text as centered body text in a padded box with a dashed border, and
 * renders nothing when TryGetViewModel yields no model.
 */
using Client.ViewModels.Controls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Client.Web.Component.Shared.Pages.Execution.Controls
{
    public class NoDataControl : BaseControl<GenericNoDataIndicatorViewModel>
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            if (TryGetViewModel(out var model)) {
                builder.OpenComponent<MudText>(0);
                builder.AddComponentParameter(1, "Typo", Typo.body1);
                builder.AddComponentParameter(2, "Style", "padding: 16px 8px; text-align: center; width: 100%; border: 1px dashed dimgrey; border-radius: 3px");
                builder.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(4, model.Text)));
                builder.CloseComponent();
            }
        }
    }
}
