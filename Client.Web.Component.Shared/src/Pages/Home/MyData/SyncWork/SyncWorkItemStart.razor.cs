/*
 * Renders the opening entry of the sync timeline. It shows a start icon as the dot and a localized
 * "started" line with the start time filled in. The markup is built with nested inline fragments,
 * and nothing is computed beyond formatting the text.
 */
using Client.Web.Component.Shared.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Home.MyData.SyncWork;

public class SyncWorkItemStart : ComponentBase
{
    [Inject]
    private SingleTranslationResolver<IMyDataStrings> MyDataViewStrings { get; set; } = null!;

    /// <summary>
    /// Shown exactly as given, so the caller must format the time before passing it.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public string StartTime { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTimelineItem>(0);
        builder.AddComponentParameter(1, "Variant", Variant.Outlined);
        builder.AddComponentParameter(2, "Class", "syncWorkItemTimelineItem");
        builder.AddComponentParameter(3, "Elevation", 0);
        // The start dot uses a 40-pixel icon, larger than the 24-pixel status icons of the item
        // entries.
        builder.AddAttribute(4, "ItemDot", (RenderFragment)(dot =>
        {
            dot.OpenElement(5, "div");
            dot.AddAttribute(6, "class", "syncWorkItemStatusStart");
            dot.OpenComponent<IconComponent>(7);
            dot.AddComponentParameter(8, "Icon", "line_start");
            dot.AddComponentParameter(9, "Size", 40);
            dot.CloseComponent();
            dot.CloseElement();
        }));
        builder.AddAttribute(10, "ItemContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudPaper>(11);
            content.AddComponentParameter(12, "Elevation", 0);
            // The mt-n1 class applies a small negative top margin to this content block.
            content.AddComponentParameter(13, "Class", "mt-n1 myDataSyncWorkTextContainerStart");
            content.AddAttribute(14, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudText>(15);
                paper.AddComponentParameter(16, "Typo", Typo.body2);
                paper.AddAttribute(17, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(18, string.Format(MyDataViewStrings.Strings.Started, StartTime))));
                paper.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
