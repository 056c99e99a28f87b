/*
 * Renders one app package search hit as nested styled divs: an icon tile drawn by IconComponent
 * and a single-row MudText title, both read from AppPackage with empty-string fallbacks.
 * BuildRenderTree writes the tree by hand, and when AppPackage is null only the empty outer div is
 * produced.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Search;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Home.Components;

public class SearchResultAppPackageItem : ComponentBase
{
    [Parameter] [EditorRequired] public AppPackageSearchResult AppPackage { get; set; } = default!;
    [Parameter] public string IconColor { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Each sequence number is a fixed constant for its call site so Blazor's diff can match
        // nodes between renders; renumbering or reusing them inside this method would break that
        // matching.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "globalSearchListItem");
        // AppPackage is marked EditorRequired, but nothing enforces it at runtime, so a null value
        // yields an empty list item instead of an exception.
        if (AppPackage is not null)
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "globalSearchListItemContainer");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "globalSearchApplicationPackageIconContainer");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "globalSearchApplicationPackage");
            builder.OpenComponent<IconComponent>(8);
            builder.AddComponentParameter(9, "Icon", AppPackage.Icon.Otherwise(string.Empty));
            builder.AddComponentParameter(10, "IconColor", IconColor);
            builder.AddComponentParameter(11, "Size", 38);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Adds literal whitespace between the icon container and the title container in the
            // output markup.
            builder.AddMarkupContent(12, "\r\n               ");

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "globalSearchApplicationPackageTitleContainer");
            builder.OpenComponent<MudText>(15);
            builder.AddComponentParameter(16, "Typo", Typo.body1);
            builder.AddComponentParameter(17, "Class", "applicationCardTitle textOverflowStyleOneRow");
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(title =>
                title.AddContent(19, AppPackage.Title.Otherwise(string.Empty) ?? string.Empty)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }
        // Closes the outer globalSearchListItem div, which is emitted in both the null and
        // non-null cases.
        builder.CloseElement();
    }
}
