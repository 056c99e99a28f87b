/*
 * Renders the Skip and Retry buttons for an errored sync item, wired to the SkipClick and
 * RetryClick handlers of a view model passed in as a parameter. ResolveViewModel hands that
 * parameter to the base presenter component. BeforeEnrolConfiguration subscribes to the view
 * model's PropertyChanged so any property change rerenders the buttons, and Dispose removes that
 * subscription before the base cleanup. Status chooses between a visible and a hidden container
 * class, so the buttons show only for Errored.
 */
using Client.Core;
using Client.ViewModels;
using Client.Web.Component.Shared.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Client.Presenter.MyData.Contextual.SyncWork;

namespace Client.Web.Component.Shared.Pages.Home.MyData.SyncWork;

public class
    SyncWorkItemContextualMenu : PresenterViewComponentBase<SyncWorkItemContextualMenuViewModel,
    ISyncWorkItemContextualMenuView, ISyncWorkItemContextualMenuPresenter>
{
    /// <summary>
    /// SVG path markup passed to the Retry button as its start icon.
    /// </summary>
    private const string RetryIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17.65 6.35C16.2 4.9 14.21 4 12 4c-4.42 0-7.99 3.58-7.99 8s3.57 8 7.99 8c3.73 0 6.84-2.55 7.73-6h-2.08c-.82 2.33-3.04 4-5.65 4-3.31 0-6-2.69-6-6s2.69-6 6-6c1.66 0 3.14.69 4.22 1.78L13 11h7V4l-2.35 2.35z\"/>";

    [Parameter]
    [EditorRequired]
    public SyncWorkItemContextualMenuViewModel ViewModel { get; set; } = null!;

    [Parameter]
    [EditorRequired]
    public SyncStatus Status { get; set; }

    [Inject]
    private SingleTranslationResolver<ISyncWorkContextualMenuStrings> SyncWorkContextualMenuStrings { get; set; } =
        null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", GetButtonClass(Status));

        builder.OpenComponent<MudButton>(2);
        builder.AddComponentParameter(3, "Variant", Variant.Text);
        builder.AddComponentParameter(4, "Color", Color.Error);
        // Skip is a text-style button in the error colour; Retry below is a filled primary button,
        // so Retry reads as the main action.
        builder.AddComponentParameter(5, "OnClick",
            EventCallback.Factory.Create<MouseEventArgs>(this, ComponentViewModel.SkipClick));
        builder.AddAttribute(6, "ChildContent",
            (RenderFragment)(content => content.AddContent(7, SyncWorkContextualMenuStrings.Strings.SkipItem)));
        builder.CloseComponent();

        builder.AddMarkupContent(8, "\r\n    ");

        builder.OpenComponent<MudButton>(9);
        builder.AddComponentParameter(10, "Variant", Variant.Filled);
        builder.AddComponentParameter(11, "Color", Color.Primary);
        builder.AddComponentParameter(12, "StartIcon", RetryIcon);
        builder.AddComponentParameter(13, "OnClick",
            EventCallback.Factory.Create<MouseEventArgs>(this, ComponentViewModel.RetryClick));
        builder.AddAttribute(14, "ChildContent",
            (RenderFragment)(content => content.AddContent(15, SyncWorkContextualMenuStrings.Strings.RetrySync)));
        builder.CloseComponent();

        builder.CloseElement();
    }

    protected override SyncWorkItemContextualMenuViewModel ResolveViewModel()
    {
        // The base component works on whatever instance is returned here, so the menu always uses
        // the view model passed in by the parent.
        return ViewModel;
    }

    protected override void BeforeEnrolConfiguration()
    {
        ComponentViewModel.PropertyChanged += OnPropertyChanged;
    }

    /// <summary>
    /// async void is needed to match the event handler signature; InvokeAsync moves the rerender
    /// onto the renderer's context in case the event is raised elsewhere.
    /// </summary>
    private async void OnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        await InvokeAsync(StateHasChanged);
    }

    private static string GetButtonClass(SyncStatus status)
    {
        // Only Errored shows the buttons; any other status keeps them rendered but with the hidden
        // class.
        if (status == SyncStatus.Errored)
        {
            return "myDataSyncWorkButtonContainer";
        }

        return "myDataSyncWorkButtonContainerHidden";
    }

    public override void Dispose()
    {
        // Unsubscribes before base cleanup so the view model stops calling into a disposed
        // component.
        ComponentViewModel.PropertyChanged -= OnPropertyChanged;
        base.Dispose();
    }
}
