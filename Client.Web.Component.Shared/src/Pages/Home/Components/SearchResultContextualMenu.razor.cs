/*
 * Renders a keyboard-aware contextual menu for a search result. An outer div listens for keyup and
 * wraps a MudFocusTrap, whose content is a MudList holding one MudButton per entry in
 * ContextViewModel.MenuItems. The nested content is built by BuildMenuList and BuildMenuItems,
 * passed as RenderFragments. A button click first calls OnContextualMenuItemClick and then passes
 * the item's Type to ContextViewModel.Click. Pressing Escape calls only OnContextualMenuItemClick.
 */
using Client.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Home.Contextual;

namespace Client.Web.Component.Shared.Pages.Home.Components;

public class SearchResultContextualMenu : ComponentBase
{
    [Parameter][EditorRequired]public ContextualMenuViewModel ContextViewModel { get; set; } = default!;

    /// <summary>
    /// Invoked both on Escape and before any menu item's own action, so the parent is always
    /// notified first.
    /// </summary>
    [Parameter][EditorRequired] public Action OnContextualMenuItemClick { get; set; } = default!;

    [Parameter] public bool IsFavorized { get; set; }

    [Parameter] [EditorRequired] public MudPopover PopoverRef { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleKeyUp));
        builder.OpenComponent<MudFocusTrap>(2);
        builder.AddComponentParameter(3, "DefaultFocus", DefaultFocus.Element);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildMenuList);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildMenuList(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudList<string>>(5);
        builder.AddComponentParameter(6, "ReadOnly", false);
        builder.AddComponentParameter(7, "Class", "searchResultContextualMenuContainer");
        builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildMenuItems);
        builder.CloseComponent();
    }

    private void BuildMenuItems(RenderTreeBuilder builder)
    {
        // Without a view model the list renders with no buttons instead of throwing.
        if (ContextViewModel is null)
            return;

        foreach (var item in ContextViewModel.MenuItems)
        {
            // Every button reuses sequence numbers 9 to 16 inside the loop, and no key is set, so
            // Blazor matches buttons by their position in the list.
            builder.OpenComponent<MudButton>(9);
            builder.AddComponentParameter(10, "Size", Size.Small);
            builder.AddComponentParameter(11, "Disabled", item.IsDisabled);
            builder.AddComponentParameter(12, "FullWidth", true);
            builder.AddComponentParameter(13, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleButtonClick(ContextViewModel.Click, item.Type)));
            builder.AddComponentParameter(14, "Class", "searchResultContextualMenuButton");
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(text => text.AddContent(16, item.Text)));
            builder.CloseComponent();
        }
    }

    private void HandleKeyUp(KeyboardEventArgs args)
    {
        // Skips keyup events flagged as repeats, so a held key is handled only once.
        if (args.Repeat)
            return;
        // Single-character keys are lowercased, while named keys such as "Escape" keep their
        // casing, so the check below needs the exact string "Escape".
        var key = (args.Key.Length == 1) ? args.Key.ToLower() : args.Key;
        if (key == "Escape") OnContextualMenuItemClick();
    }

    private void HandleButtonClick(Action<ContextualMenuItemType> action, ContextualMenuItemType itemType)
    {
        // The parent callback runs before the item action. For example, choosing an item of type X
        // calls OnContextualMenuItemClick() first, then action(X).
        OnContextualMenuItemClick();
        action.Invoke(itemType);
    }
}
