/*
 * Builds a clickable favorite-application card by hand in the render tree. An outer div runs
 * OnClick and wraps a MudCard, which holds an ApplicationContextMenu, an icon tile colored from
 * Color with optional pause and error badges, and the title. The menu toggles IsContextualMenuOpen
 * back through its OnContextualMenuOpen callback, and that flag decides whether the card gets its
 * hover class. After every render the card asks the injected IHomeViewCardFocusState which card id
 * has focus, and focuses its captured menu once while that id is its own. Disposal reports the
 * contextual menu as closed to that shared state.
 */
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Services;
using Client.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Home.Components;

public class FavoriteApplicationCard : ComponentBase, IDisposable
{
    private const string PauseIconPath = "<path d=\"M8 19c1.1 0 2-.9 2-2V7c0-1.1-.9-2-2-2s-2 .9-2 2v10c0 1.1.9 2 2 2zm6-12v10c0 1.1.9 2 2 2s2-.9 2-2V7c0-1.1-.9-2-2-2s-2 .9-2 2z\"/>";
    private const string ErrorIconPath = "<path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-2h2v2zm0-4h-2V7h2v6z\"/>";

    [Parameter] public string Icon { get; set; } = string.Empty;
    [Parameter] public string Color { get; set; } = string.Empty;
    [Parameter] public string Title { get; set; } = string.Empty;
    [Parameter] public string Description { get; set; } = string.Empty;
    [Parameter] public int IconSize { get; set; } = 36;
    [Parameter] public Action? OnClick { get; set; }
    [Parameter] public Action? OnContextualClick { get; set; }
    [Parameter] public bool HasError { get; set; }
    [Parameter] public bool IsPaused { get; set; }
    [Parameter] public bool IsContextualMenuOpen { get; set; }
    [Parameter] public int FavoriteApplicationCardId { get; set; }
    [Parameter] public string ApplicationSavedErrorsText { get; set; }
    [Parameter, EditorRequired] public IMaybe<ContextualMenuViewModel> ContextViewModel { get; set; }
    [Inject] private IHomeViewCardFocusState CardFocusState { get; set; } = null!;
    [Inject] private IColorHelper ColorHelper { get; set; } = null!;

    /// <summary>
    /// Set by the reference capture in BuildCardContent, so it is only usable after the first
    /// render, which is why focusing happens in OnAfterRenderAsync.
    /// </summary>
    private ApplicationContextMenu _applicationContextMenu = null!;
    /// <summary>
    /// Latch that stops the menu from being refocused on every render while this card stays
    /// focused; cleared once another card id has focus.
    /// </summary>
    private bool _hasFocused;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals per call site so the renderer can match frames
        // between renders; keep them unique and increasing in source order, including inside the
        // fragments below.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "data-test", "applicationCard");
        builder.AddAttribute(2, "class", FavoriteApplicationCardStyle());
        // With this as the receiver, the card re-renders after the click handler has run.
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
        builder.OpenComponent<MudCard>(4);
        builder.AddComponentParameter(5, "Class", "favoriteApplicationCardPaper");
        builder.AddComponentParameter(6, "Elevation", 0);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)BuildCardContent);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildCardContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "favoriteContextualMenuIcon");
        builder.OpenComponent<ApplicationContextMenu>(10);
        // The menu's focus change needs no handling here, so a no-op is passed; the cast picks the
        // Action<bool> overload.
        builder.AddComponentParameter(11, "OnApplicationContextualFocusChange", EventCallback.Factory.Create<bool>(this, (Action<bool>)OnApplicationContextualFocusChange));
        // The Action payload is ignored; the handler only flips IsContextualMenuOpen, and the
        // re-render that follows updates the card class and passes the new value back to the menu.
        builder.AddComponentParameter(12, "OnContextualMenuOpen", EventCallback.Factory.Create<Action>(this, (Action)ContextualMenuOpen));
        builder.AddComponentParameter(13, "OnClick", OnClick);
        builder.AddComponentParameter(14, "OnContextualClick", OnContextualClick);
        builder.AddComponentParameter(15, "ApplicationCardId", FavoriteApplicationCardId);
        builder.AddComponentParameter(16, "IsContextualMenuOpen", IsContextualMenuOpen);
        builder.AddComponentParameter(17, "ContextViewModel", ContextViewModel);
        builder.AddComponentReferenceCapture(18, reference => _applicationContextMenu = (ApplicationContextMenu)reference);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(19, "\r\n        ");

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "style", FavoriteApplicationIconStyle(Color));
        builder.AddAttribute(22, "class", "favoriteApplicationItemIcon");
        builder.OpenComponent<IconComponent>(23);
        builder.AddComponentParameter(24, "Icon", Icon);
        builder.AddComponentParameter(25, "Size", IconSize);
        builder.CloseComponent();
        // Pause and error badges are checked separately, so both can show at once.
        if (IsPaused)
        {
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "data-test", "pauseIcon");
            builder.AddAttribute(28, "class", "favoritePauseIcon");
            builder.OpenComponent<MudIcon>(29);
            builder.AddComponentParameter(30, "Icon", PauseIconPath);
            builder.AddComponentParameter(31, "Color", MudBlazor.Color.Inherit);
            builder.AddComponentParameter(32, "Style", "height: 18px;");
            builder.CloseComponent();
            builder.CloseElement();
        }
        if (HasError)
        {
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "data-test", "errorIcon");
            builder.AddAttribute(35, "class", "applicationErrorIcon applicationErrorIconFavoriteCard");
            builder.OpenComponent<MudTooltip>(36);
            builder.AddComponentParameter(37, "Text", ApplicationSavedErrorsText);
            builder.AddAttribute(38, "ChildContent", (RenderFragment)(tooltipContent =>
            {
                tooltipContent.OpenComponent<MudIcon>(39);
                tooltipContent.AddComponentParameter(40, "Icon", ErrorIconPath);
                tooltipContent.AddComponentParameter(41, "Color", MudBlazor.Color.Error);
                tooltipContent.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(42, "\r\n        ");

        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "textOverflowStyleFavoriteAppTitle");
        builder.OpenComponent<MudText>(45);
        builder.AddComponentParameter(46, "Class", "favoriteApplicationCardTitle");
        builder.AddComponentParameter(47, "Typo", Typo.subtitle2);
        builder.AddAttribute(48, "ChildContent", (RenderFragment)(textContent => textContent.AddContent(49, Title)));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private string FavoriteApplicationIconStyle(string color)
    {
        // Example: with Color "#336699" the result is "background-color: #336699; color: "
        // followed by ColorHelper's contrast value and ";". With the default empty Color the
        // background declaration has no value.
        return $$"""background-color: {{color}}; color: {{ColorHelper.GetContrastRgbColor(color)}};""";
    }

    private string FavoriteApplicationCardStyle()
    {
        // While the contextual menu is open the hover class is left off.
        return IsContextualMenuOpen ? """favoriteApplicationCard""" : """favoriteApplicationCard favoriteApplicationCardHoverStyle""";
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs after every render, not just the first. Example: if card 3 has focus and renders
        // twice, its menu is focused once; when focus moves to card 5 the latch clears, and a
        // later return to card 3 focuses it again.
        var focusedCardId = CardFocusState.GetFocusedCardId();
        if (FavoriteApplicationCardId == focusedCardId)
        {
            await FocusContextualMenu();
        }
        else
        {
            _hasFocused = false;
        }
        await base.OnAfterRenderAsync(firstRender);
    }

    private static void OnApplicationContextualFocusChange(bool focused)
    {
        // No need to do anything, this component doesn't remove anything from DOM when context is not visible
    }

    private void ContextualMenuOpen()
    {
        // Only this component's copy of the parameter changes; a parent re-render that passes
        // IsContextualMenuOpen again overwrites it.
        IsContextualMenuOpen = !IsContextualMenuOpen;
    }

    private async Task FocusContextualMenu()
    {
        if (!_hasFocused)
        {
            // Set before the await so a render finishing while the focus call is pending does not
            // call the menu a second time.
            _hasFocused = true;
            await _applicationContextMenu.FocusContextualMenu();
        }
    }

    public void Dispose()
    {
        // Clears the open-menu state in the shared focus service when the card is removed.
        CardFocusState.ContextualMenuOpen(false);
    }
}
