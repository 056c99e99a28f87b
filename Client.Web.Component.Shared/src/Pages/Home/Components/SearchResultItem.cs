/*
 * Renders one search hit as a row: an icon, a one-line title and a contextual menu. The subclasses
 * supply only the icon and the title, taken from an app or an inbox result. The menu's open state
 * reaches the search field through OnContextualMenuOpen in two ways. A click on the menu reports
 * true before OnContextualClick runs. Each call of the menu's own open callback flips a private
 * flag and reports the flag's new value.
 */
using Client.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Search;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Home.Components;

/// <summary>
/// One found app or inbox in the search list: its icon in the given colour, its title and its contextual menu. The
/// search field is told when the menu opens (true) and when it shuts (false), so that its list stays open meanwhile.
/// </summary>
public abstract class SearchResultItem : ComponentBase
{
    [Parameter] public string IconColor { get; set; } = string.Empty;
    /// <summary>
    /// Receives true when the menu opens and false when it shuts; while it is null nobody is told,
    /// since every call goes through ?.Invoke.
    /// </summary>
    [Parameter] public Action<bool>? OnContextualMenuOpen { get; set; }
    [Parameter] public Action? OnContextualClick { get; set; }
    [Parameter] public IMaybe<ContextualMenuViewModel> ContextViewModel { get; set; } = Actually.No<ContextualMenuViewModel>();

    /// <summary>
    /// Starts closed and is flipped only by the menu's open callback, so that callback reports true
    /// on its first call, false on its second, and so on; OpenContextualMenu leaves it unchanged.
    /// </summary>
    private bool _isContextualMenuOpen;

    protected abstract IMaybe<string> Icon { get; }
    protected abstract IMaybe<string> Title { get; }

    /// <summary>
    /// The sequence numbers 0 to 16 stay fixed for each position, so that Blazor's diffing can
    /// match elements between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "globalSearchListItem");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "globalSearchListItemContainer");
        builder.OpenComponent<IconComponent>(4);
        builder.AddComponentParameter(5, "Icon", Icon.Otherwise(string.Empty));
        builder.AddComponentParameter(6, "IconColor", IconColor);
        builder.AddComponentParameter(7, "Size", 38);
        builder.CloseComponent();
        builder.OpenComponent<MudText>(8);
        builder.AddComponentParameter(9, "Typo", Typo.body1);
        builder.AddComponentParameter(10, "Class", "applicationCardTitle textOverflowStyleOneRow");
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(title => title.AddContent(12, Title.Otherwise(string.Empty))));
        builder.CloseComponent();
        builder.OpenComponent<ApplicationContextMenu>(13);
        builder.AddComponentParameter(14, "OnContextualClick", (Action)OpenContextualMenu);
        // The callback ignores its Action argument; the assignment flips the flag and passes on
        // the new value, so a first call turns false into true.
        builder.AddComponentParameter(15, "OnContextualMenuOpen", EventCallback.Factory.Create<Action>(this, _ => OnContextualMenuOpen?.Invoke(_isContextualMenuOpen = !_isContextualMenuOpen)));
        builder.AddComponentParameter(16, "ContextViewModel", ContextViewModel);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Reports the menu as open before the click handler runs, so the search field already knows
    /// when the handler acts.
    /// </summary>
    private void OpenContextualMenu()
    {
        OnContextualMenuOpen?.Invoke(true);
        OnContextualClick?.Invoke();
    }
}

/// <summary>
/// A found app.
/// </summary>
public class SearchResultAppItem : SearchResultItem
{
    [Parameter, EditorRequired] public AppSearchResult App { get; set; } = default!;

    protected override IMaybe<string> Icon => App.Icon;
    protected override IMaybe<string> Title => App.Title;
}

/// <summary>
/// A found app's inbox.
/// </summary>
public class SearchResultInboxItem : SearchResultItem
{
    [Parameter, EditorRequired] public InboxSearchResult Inbox { get; set; } = default!;

    protected override IMaybe<string> Icon => Inbox.Icon;
    protected override IMaybe<string> Title => Inbox.Title;
}
