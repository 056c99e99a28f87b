/*
 * Builds an inbox favorite card in the render tree, adding an amount chip and keyboard handlers on
 * the outer div. The chip shows "?" while IsLoading, the amount up to 999, and a translated
 * max-count string above that. An error badge appears when HasError is set; otherwise a warning
 * badge appears when FailedDuringLoading is set. Key events on the card set
 * _shouldOpenContextMenu, and a contextual click from ApplicationContextMenu reaches
 * OnContextualClick only while that flag is true. After each render the card focuses its menu when
 * the shared IHomeViewCardFocusState names this card id, and disposal reports the menu as closed
 * there.
 */
using Client.Web.Component.Shared.Misc;
using Client.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Framework.Util;
using Client.Web.Component.Shared.Services;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Home;

namespace Client.Web.Component.Shared.Pages.Home.Components;

public class FavoriteInboxApplicationCard : ComponentBase, IDisposable
{
    private const string ErrorIconPath = "<path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-2h2v2zm0-4h-2V7h2v6z\"/>";
    private const string WarningIconPath = "<path d=\"M4.47 21h15.06c1.54 0 2.5-1.67 1.73-3L13.73 4.99c-.77-1.33-2.69-1.33-3.46 0L2.74 18c-.77 1.33.19 3 1.73 3zM12 14c-.55 0-1-.45-1-1v-2c0-.55.45-1 1-1s1 .45 1 1v2c0 .55-.45 1-1 1zm1 4h-2v-2h2v2z\"/>";

    [Parameter] public string Icon { get; set; } = string.Empty;
    [Parameter] public string Color { get; set; } = string.Empty;
    [Parameter] public string Title { get; set; } = string.Empty;
    [Parameter] public string Description { get; set; } = string.Empty;
    [Parameter] public int IconSize { get; set; } = 36;
    [Parameter] public Action? OnClick { get; set; }
    [Parameter] public Action? OnContextualClick { get; set; }
    [Parameter] public int Amount { get; set; }
    [Parameter] public bool IsLoading { get; set; }
    [Parameter] public bool HasError { get; set; }
    [Parameter] public bool FailedDuringLoading { get; set; }
    [Parameter] public bool IsContextualMenuOpen { get; set; }
    [Parameter] public int FavoriteApplicationCardId { get; set; }
    [Parameter] public string ApplicationSavedErrorsText { get; set; }
    [Parameter] public string InboxFailLoadText { get; set; }
    [Parameter, EditorRequired] public IMaybe<ContextualMenuViewModel> ContextViewModel { get; set; }
    [Inject] private SingleTranslationResolver<IHomeViewStrings> HomeViewStrings { get; set; } = null!;
    [Inject] private IHomeViewCardFocusState CardFocusState { get; set; } = null!;
    [Inject] private IColorHelper ColorHelper { get; set; } = null!;

    private ApplicationContextMenu _applicationContextMenu = null!;
    /// <summary>
    /// Starts true so contextual clicks pass through until an Enter keydown clears it; the next
    /// keyup on the card sets it back to true.
    /// </summary>
    private bool _shouldOpenContextMenu = true;
    /// <summary>
    /// Latch that keeps the menu from being refocused on every render while this card stays
    /// focused.
    /// </summary>
    private bool _hasFocused;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "data-test", "applicationCard");
        builder.AddAttribute(2, "class", FavoriteApplicationCardStyle());
        // HandleClick wraps OnClick, so a click does nothing when OnClick is null; with this as
        // receiver the card re-renders afterwards.
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (Action)HandleClick));
        // These handlers sit on the outer div, so they also see keys pressed while focus is inside
        // the context menu, because the events bubble up to it.
        builder.AddAttribute(4, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, (Action<KeyboardEventArgs>)OnKeyDown));
        builder.AddAttribute(5, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, (Action<KeyboardEventArgs>)OnKeyUp));
        builder.OpenComponent<MudCard>(6);
        builder.AddComponentParameter(7, "Class", "favoriteApplicationCardPaper");
        builder.AddComponentParameter(8, "Elevation", 0);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)BuildCardContent);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildCardContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "favoriteContextualMenuIcon");
        builder.OpenComponent<ApplicationContextMenu>(12);
        builder.AddComponentParameter(13, "OnApplicationContextualFocusChange", EventCallback.Factory.Create<bool>(this, (Action<bool>)OnApplicationContextualFocusChange));
        builder.AddComponentParameter(14, "OnContextualMenuOpen", EventCallback.Factory.Create<Action>(this, (Action)ContextualMenuOpen));
        // Plain clicks go straight to the parent's OnClick, while contextual clicks go through
        // HandleContextualClick for the key check.
        builder.AddComponentParameter(15, "OnClick", OnClick);
        builder.AddComponentParameter(16, "OnContextualClick", (Action)HandleContextualClick);
        builder.AddComponentParameter(17, "ApplicationCardId", FavoriteApplicationCardId);
        builder.AddComponentParameter(18, "IsContextualMenuOpen", IsContextualMenuOpen);
        builder.AddComponentParameter(19, "ContextViewModel", ContextViewModel);
        builder.AddComponentReferenceCapture(20, reference => _applicationContextMenu = (ApplicationContextMenu)reference);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(21, "\r\n        ");

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "style", FavoriteApplicationIconStyle(Color));
        builder.AddAttribute(24, "class", "favoriteApplicationItemIcon");
        builder.OpenComponent<IconComponent>(25);
        builder.AddComponentParameter(26, "Icon", Icon);
        builder.AddComponentParameter(27, "Size", IconSize);
        builder.CloseComponent();
        builder.AddMarkupContent(28, "\r\n            ");
        builder.OpenComponent<MudChip<string>>(29);
        builder.AddComponentParameter(30, "Class", "workflowCardInboxAmountDesktop");
        builder.AddComponentParameter(31, "Ripple", (bool?)true);
        // tabindex -1 keeps the chip out of the keyboard tab order.
        builder.AddComponentParameter(32, "tabindex", "-1");
        builder.AddAttribute(33, "ChildContent", (RenderFragment)(chipContent => chipContent.AddContent(34, AmountDisplay(Amount, IsLoading))));
        builder.CloseComponent();
        // Error wins: when HasError and FailedDuringLoading are both true, only the error badge
        // appears.
        if (HasError)
        {
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "data-test", "errorIcon");
            builder.AddAttribute(37, "class", "applicationErrorIcon applicationErrorIconFavoriteCard");
            builder.OpenComponent<MudTooltip>(38);
            builder.AddComponentParameter(39, "Text", ApplicationSavedErrorsText);
            builder.AddAttribute(40, "ChildContent", (RenderFragment)(tooltipContent =>
            {
                tooltipContent.OpenComponent<MudIcon>(41);
                tooltipContent.AddComponentParameter(42, "Icon", ErrorIconPath);
                tooltipContent.AddComponentParameter(43, "Color", MudBlazor.Color.Error);
                tooltipContent.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else if (FailedDuringLoading)
        {
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "data-test", "warningIcon");
            builder.AddAttribute(46, "class", "applicationWarningIcon applicationWarningIconFavoriteCard warningIconColor");
            builder.OpenComponent<MudTooltip>(47);
            builder.AddComponentParameter(48, "Text", InboxFailLoadText);
            builder.AddAttribute(49, "ChildContent", (RenderFragment)(tooltipContent =>
            {
                tooltipContent.OpenComponent<MudIcon>(50);
                tooltipContent.AddComponentParameter(51, "Icon", WarningIconPath);
                tooltipContent.AddComponentParameter(52, "Color", MudBlazor.Color.Warning);
                tooltipContent.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(53, "\r\n        ");

        builder.OpenElement(54, "div");
        builder.AddAttribute(55, "class", "textOverflowStyleFavoriteAppTitle");
        builder.OpenComponent<MudText>(56);
        builder.AddComponentParameter(57, "Class", "favoriteApplicationCardTitle");
        builder.AddComponentParameter(58, "Typo", Typo.subtitle2);
        builder.AddAttribute(59, "ChildContent", (RenderFragment)(textContent => textContent.AddContent(60, Title)));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private string AmountDisplay(int amount, bool isLoading)
    {
        // With isLoading true the chip shows "?" whatever amount holds.
        return isLoading ? "?" : GetInboxTaskAmount(amount);
    }

    private string GetInboxTaskAmount(int amount)
    {
        // Examples: 999 shows "999", 1000 shows the NbrOfInboxItemsMaxCount string, and 0 or a
        // negative value is printed as is, such as "-2".
        return amount <= 999 ? amount.ToString() : HomeViewStrings.Strings.NbrOfInboxItemsMaxCount;
    }

    private string FavoriteApplicationIconStyle(string color)
    {
        return $$"""background-color: {{color}}; color: {{ColorHelper.GetContrastRgbColor(color)}};""";
    }

    private string FavoriteApplicationCardStyle()
    {
        return IsContextualMenuOpen ? """favoriteApplicationCard""" : """favoriteApplicationCard favoriteApplicationCardHoverStyle""";
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs after every render; the latch in FocusContextualMenu limits focusing to once per
        // stretch in which this card id has focus, and the else branch clears the latch when focus
        // moves away.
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
            // Set before the await so a render that finishes while the focus call is pending does
            // not call the menu again.
            _hasFocused = true;
            await _applicationContextMenu.FocusContextualMenu();
        }
    }

    private void OnKeyDown(KeyboardEventArgs obj)
    {
        // Code names the physical key, so NumpadEnter does not match. Holding Enter suppresses
        // contextual clicks, Space allows them, and other keys leave the flag unchanged.
        if (obj.Code == "Enter")
        {
            _shouldOpenContextMenu = false;
        }
        else if (obj.Code == "Space")
        {
            _shouldOpenContextMenu = true;
        }
    }

    private void OnKeyUp(KeyboardEventArgs obj)
    {
        // Releasing any key allows contextual clicks again. Example: Enter down sets the flag to
        // false, a contextual click while Enter is held is dropped, and Enter up sets the flag
        // back to true.
        _shouldOpenContextMenu = true;
    }

    private void HandleClick()
    {
        OnClick?.Invoke();
    }

    private void HandleContextualClick()
    {
        // Dropped when the flag is false or when OnContextualClick is null.
        if (_shouldOpenContextMenu) OnContextualClick?.Invoke();
    }

    public void Dispose()
    {
        // Clears the open-menu state in the shared focus service when the card is removed.
        CardFocusState.ContextualMenuOpen(false);
    }
}
