/*
 * Shows a column of full-width buttons, one for each entry in the view model's MenuItems, and
 * closes the menu by invoking OnContextualMenuItemClick. Closing happens on an Escape key-up
 * inside the container or when the view model raises OnCloseContextMenu. BeforeEnrolConfiguration
 * subscribes to the view model's PropertyChanged and OnCloseContextMenu events, and each property
 * change triggers a re-render. Dispose removes both handlers before disposing the base.
 */
using Client.ViewModels;
using Client.Web.Component.Shared.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.MyData.Contextual.LocalData;

namespace Client.Web.Component.Shared.Pages.Home.Components;

public class LocalDataContextualMenu :
    PresenterViewComponentBase<LocalDataResourceContextualMenuViewModel, ILocalDataResourceContextualMenuView,
        ILocalDataResourceContextualMenuPresenter>
{
    [Parameter, EditorRequired] public LocalDataResourceContextualMenuViewModel ViewModel { get; set; } = null!;
    [Parameter, EditorRequired] public EventCallback OnContextualMenuItemClick { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleKeyUp));
        builder.AddAttribute(2, "class", "localDataContextMenuContainer");

        foreach (var item in ComponentViewModel.MenuItems)
        {
            builder.OpenComponent<MudButton>(3);
            builder.AddComponentParameter(4, "Size", Size.Small);
            builder.AddComponentParameter(5, "FullWidth", true);
            // Every button's click calls the view model's Click; the item supplies only the label
            // text.
            builder.AddComponentParameter(6, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, new Action(ComponentViewModel.Click)));
            builder.AddComponentParameter(7, "Class", "localDataContextualMenuItemButton");
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(content => content.AddContent(9, item.Text)));
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// The view model comes from the ViewModel parameter rather than being created here.
    /// </summary>
    protected override LocalDataResourceContextualMenuViewModel ResolveViewModel() => ViewModel;

    protected override void BeforeEnrolConfiguration()
    {
        ComponentViewModel.PropertyChanged += OnPropertyChanged;
        ComponentViewModel.OnCloseContextMenu += ViewModelOnOnCloseContextMenu;
    }

    /// <summary>
    /// InvokeAsync runs the re-render on the renderer's dispatcher, because the event may be raised
    /// outside it.
    /// </summary>
    private async void OnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        await InvokeAsync(StateHasChanged);
    }
    
    private void HandleKeyUp(KeyboardEventArgs args)
    {
        if (args.Repeat || string.IsNullOrEmpty(args.Key))
            return;

        // Single-character keys are lower-cased, while named keys keep their casing. For example,
        // "A" becomes "a" and matches nothing, while "Escape" stays unchanged and matches the only
        // case.
        switch (args.Key.Length == 1 ? args.Key.ToLower() : args.Key)
        {
            case "Escape":
            {
                OnContextualMenuItemClick.InvokeAsync();
                break;
            }
        }
    }
    
    /// <summary>
    /// Lets the view model close the menu through the same callback that Escape uses.
    /// </summary>
    private void ViewModelOnOnCloseContextMenu(object? sender, EventArgs e)
    {
        OnContextualMenuItemClick.InvokeAsync();
    }

    /// <summary>
    /// Unsubscribing stops the view model, which the parent passes in and which may outlive this
    /// component, from calling handlers on a disposed component.
    /// </summary>
    public override void Dispose()
    {
        ComponentViewModel.PropertyChanged -= OnPropertyChanged;
        ComponentViewModel.OnCloseContextMenu -= ViewModelOnOnCloseContextMenu;
        base.Dispose();
    }
}
