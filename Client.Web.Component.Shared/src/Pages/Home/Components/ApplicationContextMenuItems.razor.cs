using Client.ViewModels;
using Microsoft.AspNetCore.Components;
using ElbeRix.Flow.Client.Presenter.Home.Contextual;

namespace Client.Web.Component.Shared.Pages.Home.Components;

/// <summary>
/// The items of an application's contextual menu, which the menu renders only while it is open: the card is told when
/// they show and when they go (an item chosen or the menu dismissed), so its toggle follows the menu.
/// </summary>
public partial class ApplicationContextMenuItems : IDisposable
{
    [Parameter, EditorRequired] public ContextualMenuViewModel ContextualMenuViewModel { get; set; } = null!;
    [Parameter] public EventCallback<Action> OnContextualMenuOpen { get; set; }

    protected override Task OnInitializedAsync() => OnContextualMenuOpen.InvokeAsync();

    private void Choose(ContextualMenuItemType type) => ContextualMenuViewModel.Click(type);

    public void Dispose() => OnContextualMenuOpen.InvokeAsync();
}
