/*
 * Renders a calendar view model's blurbs as a sequence of title and value pairs. A wrapping div
 * holds one non-wrapping div per blurb, and each of those holds a body2 title and a bold body1
 * value. Nothing is rendered when TryGetViewModel fails.
 */
namespace Client.Web.Component.Shared.Pages.Execution.Controls.Calendar;

using Client.ViewModels.Controls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

public class CalendarBlurbs : BaseControl<CalendarBlurbsViewModel>
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!TryGetViewModel(out CalendarBlurbsViewModel viewModel))
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "calendarBlurbs");

        // Every blurb reuses sequence numbers 2 to 12, so the renderer matches blurbs by their
        // position. For example, three blurbs yield three inner divs, each holding two MudText
        // components.
        foreach (var blurb in viewModel.Blurbs)
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "style", "margin-right: 16px; white-space: nowrap;");

            builder.OpenComponent<MudText>(4);
            builder.AddComponentParameter(5, "Typo", Typo.body2);
            builder.AddComponentParameter(6, "Class", "textOverflowStyleOneRow");
            builder.AddComponentParameter(7, "ChildContent", (RenderFragment) (content => content.AddContent(0, blurb.Title)));
            builder.CloseComponent();

            builder.OpenComponent<MudText>(8);
            builder.AddComponentParameter(9, "Typo", Typo.body1);
            builder.AddComponentParameter(10, "Class", "textOverflowStyleOneRow");
            builder.AddComponentParameter(11, "Style", "font-weight: bold");
            builder.AddComponentParameter(12, "ChildContent", (RenderFragment) (content => content.AddContent(0, blurb.Content)));
            builder.CloseComponent();

            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
