/*
 * Renders one clickable inbox entry as a MudBlazor list item. The entry holds a coloured icon
 * tile, a title and description, and a group of status icons for paused, starred, important and
 * expired-data states. BuildRenderTree opens the list item and nests RenderPaper, which nests
 * RenderPaperContent, which then calls RenderStatusIcons, so all four write into one render tree
 * in that order. The boolean parameters that choose which status icons appear also set the width
 * of the text column, so the text leaves room for those icons. Mouse clicks and the Enter key both
 * end in the OnClick parameter.
 */
using Client.ViewModels;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Home;

namespace Client.Web.Component.Shared.Pages.Home.Components;

public class InboxListItem : ComponentBase
{
    /// <summary>
    /// Inline SVG markup passed to MudIcon as its Icon value; each of these four constants is used
    /// by exactly one status block in RenderStatusIcons.
    /// </summary>
    private const string PauseIconSvg =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19h4V5H6v14zm8-14v14h4V5h-4z\"/>";

    private const string StarredIconSvg =
        "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M13.35 20.13c-.76.69-1.93.69-2.69-.01l-.11-.1C5.3 15.27 1.87 12.16 2 8.28c.06-1.7.93-3.33 2.34-4.29 2.64-1.8 5.9-.96 7.66 1.1 1.76-2.06 5.02-2.91 7.66-1.1 1.41.96 2.28 2.59 2.34 4.29.14 3.88-3.3 6.99-8.55 11.76l-.1.09z\"/>";

    private const string ImportantIconSvg =
        "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M14.4 6l-.24-1.2c-.09-.46-.5-.8-.98-.8H6c-.55 0-1 .45-1 1v15c0 .55.45 1 1 1s1-.45 1-1v-6h5.6l.24 1.2c.09.47.5.8.98.8H19c.55 0 1-.45 1-1V7c0-.55-.45-1-1-1h-4.6z\"/>";

    private const string ExpiredDataIconSvg =
        "<path d=\"M12 5.99L19.53 19H4.47L12 5.99M2.74 18c-.77 1.33.19 3 1.73 3h15.06c1.54 0 2.5-1.67 1.73-3L13.73 4.99c-.77-1.33-2.69-1.33-3.46 0L2.74 18zM11 11v2c0 .55.45 1 1 1s1-.45 1-1v-2c0-.55-.45-1-1-1s-1 .45-1 1zm0 5h2v2h-2z\"/>";

    /// <summary>
    /// Invoked both through the list item's click callback and by HandleInboxItemInteraction when
    /// Enter is pressed.
    /// </summary>
    [Parameter]
    public Action? OnClick { get; set; }

    /// <summary>
    /// Passed unchanged to IconComponent inside the coloured tile.
    /// </summary>
    [Parameter]
    public string Icon { get; set; } = string.Empty;
    
    [Parameter]
    public int Amount { get; set; }

    /// <summary>
    /// CSS colour used as the tile background; GetListItemStyle also derives the tile's foreground
    /// colour from it.
    /// </summary>
    [Parameter]
    public string Color { get; set; } = string.Empty;
    
    [Parameter]
    public string Title { get; set; } = string.Empty;
    
    [Parameter]
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Besides showing the pause icon, this takes another 90px off the text column's width in
    /// GetInboxListItemTextStyle.
    /// </summary>
    [Parameter]
    public bool IsPaused { get; set; }

    [Parameter]
    public bool IsStarred { get; set; }

    [Parameter]
    public bool IsImportant { get; set; }
    
    [Parameter]
    public bool HasExpiredData { get; set; }
    
    /// <summary>
    /// Written as the list item's id; it starts as null until the parent sets it.
    /// </summary>
    [Parameter, EditorRequired]
    public string IndexId { get; set; } = null!;

    /// <summary>
    /// Supplies translated strings; only the Paused text is read here, as the pause icon's title.
    /// </summary>
    [Inject]
    private SingleTranslationResolver<IHomeViewStrings> HomeViewStrings { get; set; } = null!;
    
    [Inject]
    private IColorHelper ColorHelper { get; set; } = null!;

    /// <summary>
    /// Each sequence number is fixed to its source position so the renderer can match nodes across
    /// renders. Each conditional block in RenderStatusIcons has its own range, so turning one flag
    /// on or off does not shift the others.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudListItem<InboxItemViewModel>>(0);
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick!));
        builder.AddComponentParameter(2, "Class", "inboxMessage");
        builder.AddComponentParameter(3, "id", IndexId);
        // Handling keydown lets Enter open the item the same way a click does.
        builder.AddComponentParameter(4, "onkeydown",
            EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleInboxItemInteraction));
        // The list item's content is the paper built by RenderPaper, which in turn wraps
        // RenderPaperContent.
        builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderPaper);
        builder.CloseComponent();
    }

    private void RenderPaper(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(6);
        builder.AddComponentParameter(7, "Class", "applicationListItem inboxDialogListItem");
        builder.AddComponentParameter(8, "Elevation", 0);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)RenderPaperContent);
        builder.CloseComponent();
    }

    private void RenderPaperContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "applicationListInboxIconContainer");
        builder.OpenElement(12, "div");
        // Background and text colour both come from Color through GetListItemStyle.
        builder.AddAttribute(13, "style", GetListItemStyle(Color));
        builder.AddAttribute(14, "class", "applicationListInboxIcon");
        builder.OpenComponent<IconComponent>(15);
        builder.AddComponentParameter(16, "Icon", Icon);
        builder.AddComponentParameter(17, "Size", 34);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "inboxListItemTextContainer");
        // The width depends on IsPaused, IsStarred and IsImportant, so the text leaves room for
        // the status icons rendered after it.
        builder.AddAttribute(21, "style", GetInboxListItemTextStyle(IsPaused));

        builder.OpenComponent<MudText>(22);
        builder.AddComponentParameter(23, "Class", "inboxListItemTitle");
        builder.AddComponentParameter(24, "Typo", Typo.body1);
        builder.AddAttribute(25, "ChildContent", (RenderFragment)(title => title.AddContent(26, Title)));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(28);
        builder.AddComponentParameter(29, "Class", "inboxListItemDescription");
        builder.AddComponentParameter(30, "Typo", Typo.body2);
        builder.AddAttribute(31, "ChildContent", (RenderFragment)(description => description.AddContent(32, Description)));
        builder.CloseComponent();

        builder.CloseElement();

        // The status icons are emitted after the text container, as its sibling inside the paper.
        RenderStatusIcons(builder);
    }

    private void RenderStatusIcons(RenderTreeBuilder builder)
    {
        builder.OpenElement(34, "div");
        // This wrapper is always rendered, even when no flag is set; in that case it is an empty
        // div.
        builder.AddAttribute(35, "style", "margin-left: auto;");

        if (IsPaused)
        {
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "inboxMessageListItemPause");
            builder.OpenComponent<MudIcon>(38);
            // The translated Paused text becomes the icon's title; data-test gives the icon a
            // selector that does not depend on the language.
            builder.AddComponentParameter(39, "Title", HomeViewStrings.Strings.Paused);
            builder.AddComponentParameter(40, "Icon", PauseIconSvg);
            builder.AddComponentParameter(41, "Color", MudBlazor.Color.Primary);
            builder.AddComponentParameter(42, "data-test", "pausedIcon");
            builder.CloseComponent();
            builder.CloseElement();
        }

        // Starred and important share one container, opened only when at least one of them is set,
        // so an empty container is never emitted.
        if (IsStarred || IsImportant)
        {
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "inboxMessageListItemIconContainer");

            if (IsStarred)
            {
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "inboxMessageListItemIcon");
                builder.OpenComponent<MudIcon>(47);
                builder.AddComponentParameter(48, "Icon", StarredIconSvg);
                builder.AddComponentParameter(49, "Color", MudBlazor.Color.Primary);
                builder.CloseComponent();
                builder.CloseElement();
            }

            if (IsImportant)
            {
                // Unlike the starred icon, the important icon sits directly in the shared
                // container without its own wrapper div.
                builder.OpenComponent<MudIcon>(50);
                builder.AddComponentParameter(51, "Icon", ImportantIconSvg);
                builder.AddComponentParameter(52, "Color", MudBlazor.Color.Primary);
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        if (HasExpiredData)
        {
            // Expired data gets its own container with the warning class and Warning colour; it
            // does not change the text width.
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "inboxMessageListItemIconContainer warningIconColor");
            builder.OpenComponent<MudIcon>(55);
            builder.AddComponentParameter(56, "Icon", ExpiredDataIconSvg);
            builder.AddComponentParameter(57, "Color", MudBlazor.Color.Warning);
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private string GetListItemStyle(string color) =>
        $"background-color: {color}; color: {ColorHelper.GetContrastRgbColor(color)};";
    
    /// <summary>
    /// Trace: paused and starred gives "calc(100% - 40px - 20px - 90px - 40px)", which is 100%
    /// minus 190px. With no flags set, the result is 100% minus 60px. Starred and important
    /// together still subtract only 40px, because they share one container.
    /// </summary>
    private string GetInboxListItemTextStyle(bool isPaused) =>
        $"width: calc(100% - 40px - 20px {(isPaused ? "- 90px" : "")} {((IsStarred || IsImportant) ? "- 40px" : "")});";

    private void HandleInboxItemInteraction(KeyboardEventArgs args)
    {
        // Auto-repeat keydowns are ignored, so holding Enter triggers OnClick once instead of on
        // every repeat.
        if (args.Repeat)
            return;

        // The ordinal comparison matches only the exact key name "Enter"; if OnClick is null, the
        // call does nothing.
        if (string.Equals(args.Key, "Enter", StringComparison.Ordinal))
        {
            OnClick?.Invoke();
        }
    }
}
