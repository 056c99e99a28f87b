using Client.ViewModels;
using Client.Web.Component.Shared.Misc;
using Microsoft.AspNetCore.Components;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Home.Components;

/// <summary>
/// A home card that the keyboard can focus: the card whose id is the focus state's focused id
/// moves focus into its contextual menu after rendering.
/// </summary>
public abstract class FocusableHomeViewCard : ComponentBase, IDisposable
{
    /// <summary>
    /// The focus state's id when no card has focus.
    /// </summary>
    public const int None = -1;

    [Parameter] public int ApplicationCardId { get; set; }
    [Parameter] public Action? OnClick { get; set; }
    [Parameter] public Action? OnContextualClick { get; set; }
    [Parameter] public Action? OnFavorizeClicked { get; set; }
    [Parameter] public bool IsFavorite { get; set; }
    [Parameter] public string Icon { get; set; } = string.Empty;
    [Parameter] public string Color { get; set; } = string.Empty;
    [Parameter] public string Title { get; set; } = string.Empty;
    [Parameter] public string Description { get; set; } = string.Empty;
    [Parameter] public string VersionNumber { get; set; } = string.Empty;
    [Parameter] public bool HasErrors { get; set; }
    [Parameter] public string ApplicationSavedErrorsText { get; set; } = string.Empty;
    [Parameter, EditorRequired] public IMaybe<ContextualMenuViewModel> ContextViewModel { get; set; } = Actually.No<ContextualMenuViewModel>();

    [Inject] protected IHomeViewCardFocusState CardFocusState { get; set; } = null!;
    [Inject] protected Services.IColorHelper ColorHelper { get; set; } = null!;

    protected ApplicationContextMenu? ContextMenu { get; set; }
    protected bool IsContextualMenuOpen { get; set; }
    private bool _hasFocused;

    protected string IconStyle => $"background-color: {Color}; color: {ColorHelper.GetContrastRgbColor(Color)};";

    protected string CardClass => IsContextualMenuOpen ? "favoriteApplicationCard" : "favoriteApplicationCard favoriteApplicationCardHoverStyle";

    protected void ToggleContextualMenuOpen() => IsContextualMenuOpen = !IsContextualMenuOpen;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Focus moves once per stretch of being the focused card, not on every render.
        if (ApplicationCardId != CardFocusState.GetFocusedCardId())
        {
            _hasFocused = false;
        }
        else if (!_hasFocused)
        {
            _hasFocused = true;
            await (ContextMenu?.FocusContextualMenu() ?? Task.CompletedTask);
        }
        await base.OnAfterRenderAsync(firstRender);
    }

    public void Dispose()
    {
        CardFocusState.ContextualMenuOpen(false);
    }
}
