using Client.ViewModels;
using Microsoft.AspNetCore.Components;
using ElbeRix.Flow.Client.Presenter.Home.Contextual;

namespace Client.Web.Component.Shared.Pages.Home.Components;

/// <summary>
/// The items of an application's contextual menu; choosing one runs it and tells the card, which
/// then takes its menu as closed.
/// </summary>
public partial class ApplicationContextMenuItems
{
    [Parameter, EditorRequired] public ContextualMenuViewModel ContextualMenuViewModel { get; set; } = null!;
    [Parameter] public EventCallback<Action> OnContextualMenuOpen { get; set; }

    private Task Choose(ContextualMenuItemType type)
    {
        void Run() => ContextualMenuViewModel.Click(type);
        Run();
        return OnContextualMenuOpen.InvokeAsync(Run);
    }
}
