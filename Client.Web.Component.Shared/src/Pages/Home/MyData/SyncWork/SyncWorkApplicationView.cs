/*
 * Renders the list of applications with sync work from a SyncWorkViewModel. Category entries
 * become headings, and every other entry becomes a clickable SyncWorkApplication row. While the
 * list is null or the view model is busy, ten skeleton rows are shown instead. Selection leaves
 * the component through the OnClick callback: the view model's RaiseApplicationChanged event
 * forwards ids to it, and after a render the first non-category entry is reported once.
 * SelectedExecutionId only decides which row gets the selected class.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.MyData;
using Client.Glossary;
using Client.ViewModels;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Home.MyData.SyncWork;

public class SyncWorkApplicationView : ComponentBase, IDisposable
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "myDataViewApplicationInnerContainer");
        // Real rows appear only when the list exists and IsBusy is false. In every other case the
        // placeholders are drawn.
        if (SyncWorkViewModel.ApplicationsWithSyncWork != null && !SyncWorkViewModel.IsBusy == true)
        {
            using (var enumerator = SyncWorkViewModel.ApplicationsWithSyncWork.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var application = enumerator.Current;
                    // Category entries become plain headings with no click handler, and continue
                    // skips the row markup for them.
                    if (application.IsCategory)
                    {
                        __builder.OpenComponent<MudText>(2);
                        __builder.AddComponentParameter(3, "Class", (object)"myDataApplicationContainerHeader");
                        __builder.AddComponentParameter(4, "Typo", (object) global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.body1));
                        __builder.AddAttribute(5, "ChildContent", new RenderFragment((RenderTreeBuilder __builder2) =>
                        {
                            __builder2.AddContent(6, application.Title);
                        }));
                        __builder.CloseComponent();
                        continue;
                    }
                    __builder.OpenElement(7, "div");
                    __builder.AddAttribute(8, "class", GetApplicationClass(application.ExecutionId));
                    // Clicking the wrapper calls the item's own Click. Creating the callback with
                    // this as receiver makes the component re-render after the handler runs.
                    __builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>((object) this, new Action(application.Click)));
                    __builder.OpenComponent<SyncWorkApplication>(10);
                    __builder.AddComponentParameter(11, "ViewModel", (object) global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<SyncWorkApplicationItemViewModel>(application));
                    __builder.CloseComponent();
                    __builder.CloseElement();
                }
            }
        }
        else
        {
            // All ten placeholders share sequence number 12 because they come from the same
            // position in the tree.
            for (var index = 0; index < 10; ++index)
            {
                __builder.OpenComponent<MyDataSkeletonApplication>(12);
                __builder.CloseComponent();
            }
        }
        __builder.CloseElement();
    }

    [Parameter]
    [EditorRequired]
    public SyncWorkViewModel? SyncWorkViewModel { get; set; }

    [Parameter]
    [EditorRequired]
    public IMaybe<ExecutionId> SelectedExecutionId { get; set; } = (IMaybe<ExecutionId>) new None<ExecutionId>();

    [Parameter]
    [EditorRequired]
    public Action<ExecutionId>? OnClick { get; set; }

    /// <summary>
    /// Starts as None and becomes Some once an entry has been selected automatically. Nothing
    /// resets it, so automatic selection happens at most once per component instance.
    /// </summary>
    private IMaybe<ExecutionId> _applicationWithSyncWorkId = (IMaybe<ExecutionId>) new None<ExecutionId>();

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // This hook runs after every render, not only the first. If the list is null or holds only
        // categories, selection is tried again on later renders until an application appears.
        if (this._applicationWithSyncWorkId.IsNone())
        {
            // Category entries are passed over; the first real application is selected here.
            var itemViewModel = this.SyncWorkViewModel.ApplicationsWithSyncWork?.FirstOrDefault(a => !a.IsCategory);
            if (itemViewModel != null)
            {
                // The id is stored before OnClick runs, so a re-render triggered by the callback
                // finds Some and does not select again.
                this._applicationWithSyncWorkId = (IMaybe<ExecutionId>) new Some<ExecutionId>(itemViewModel.ExecutionId);
                this.OnClick(itemViewModel.ExecutionId);
            }
        }
        await base.OnAfterRenderAsync(firstRender);
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Both subscriptions are made after base initialization and must be matched by the
        // removals in Dispose.
        this.SyncWorkViewModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.StateHasChanged);
        this.SyncWorkViewModel.RaiseApplicationChanged += new EventHandler<ExecutionId>(this.AppWithSyncWorkClicked);
    }

    /// <summary>
    /// This overload matches the PropertyChanged signature. It calls the parameterless
    /// StateHasChanged through InvokeAsync, so the event can come from any thread.
    /// </summary>
    private void StateHasChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) => this.InvokeAsync(new Action(this.StateHasChanged));

    /// <summary>
    /// Passes ids from the view model's RaiseApplicationChanged straight to the parent's OnClick.
    /// </summary>
    private void AppWithSyncWorkClicked(object sender, ExecutionId appId) => this.OnClick(appId);

    private string GetApplicationClass(ExecutionId appExecutionId)
    {
        ExecutionId selectedExecutionId;
        // A row is marked selected only when SelectedExecutionId has a value equal to the row's
        // id. For example, None gives every row "myDataApplicationContainer".
        return !this.SelectedExecutionId.TryGetValue<ExecutionId>(out selectedExecutionId) || !(appExecutionId == selectedExecutionId) ? "myDataApplicationContainer" : "myDataApplicationContainerSelected";
    }

    public void Dispose()
    {
        // These new delegates compare equal to the ones added in OnInitializedAsync, so both
        // handlers are detached.
        this.SyncWorkViewModel.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.StateHasChanged);
        this.SyncWorkViewModel.RaiseApplicationChanged -= new EventHandler<ExecutionId>(this.AppWithSyncWorkClicked);
    }
}
