/*
 * Lays out the sync work page: an info text, then a grid with an application list on the left and
 * the details of the selected execution on the right. Selection lives in
 * _applicationWithSyncWorkId. SyncWorkApplicationView reports clicks through
 * OnApplicationWithSyncWorkClicked, which stores the id and rerenders. The same field goes back to
 * the list as SelectedExecutionId and decides whether the right column shows SyncWorkItemView or
 * SyncWorkItemViewSkeleton.
 */
using Client.Glossary;
using Client.ViewModels;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Composition;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Framework.Util;
using MudBlazor;
using System.ComponentModel;

namespace Client.Web.Component.Shared.Pages.Home.MyData.SyncWork
{
    public class SyncWorkView : PresenterViewComponentBase<SyncWorkViewModel, ISyncWorkView, ISyncWorkViewPresenter>
    {
        [Inject]
        private SingleTranslationResolver<IMyDataStrings> MyDataStrings { get; set; } = null!;
        /// <summary>
        /// Starts as None, so the skeleton is shown until the first application is clicked.
        /// </summary>
        private IMaybe<ExecutionId> _applicationWithSyncWorkId = new None<ExecutionId>();

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.OpenElement(1, "div");
            __builder.AddAttribute(2, "class", "syncWorkInfoTextContainer");
            __builder.OpenComponent<MudBlazor.MudText>(3);
            __builder.AddComponentParameter(4, "Class", (object)"localDataInfoText");
            __builder.AddAttribute(5, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
            {
                __builder2.AddContent(6, MyDataStrings.Strings.SyncWorkInfoText);
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(7, "\r\n    ");
            __builder.OpenComponent<MudBlazor.MudGrid>(8);
            __builder.AddComponentParameter(9, "Class", (object)"myDataViewContainer");
            __builder.AddAttribute(10, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
            {
                __builder2.OpenComponent<global::MudBlazor.MudItem>(11);
                // On xs and sm screens both grid items span 12 columns and stack. From md upward,
                // the items span 4 and 8 columns, which sum to 12 and sit side by side.
                __builder2.AddComponentParameter(12, "xs", (object)12);
                __builder2.AddComponentParameter(13, "sm", (object)12);
                __builder2.AddComponentParameter(14, "md", (object)4);
                __builder2.AddComponentParameter(15, "lg", (object)4);
                __builder2.AddComponentParameter(16, "xl", (object)4);
                __builder2.AddComponentParameter(17, "xxl", (object)4);
                __builder2.AddComponentParameter(18, "Class", (object)"myDataViewApplicationOuterContainer");
                __builder2.AddAttribute(19, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3) =>
                {
                    __builder3.OpenComponent<global::Client.Web.Component.Shared.Pages.Home.MyData.SyncWork.SyncWorkApplicationView>(20);
                    __builder3.AddComponentParameter(21, "SyncWorkViewModel", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Client.ViewModels.SyncWorkViewModel>(ComponentViewModel));
                    __builder3.AddComponentParameter(22, "SelectedExecutionId", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::ElbeRix.Framework.Util.IMaybe<global::Client.Glossary.ExecutionId>>(_applicationWithSyncWorkId));
                    // The list calls this delegate with the clicked execution id.
                    __builder3.AddComponentParameter(23, "OnClick", (object)new global::System.Action<global::Client.Glossary.ExecutionId>(OnApplicationWithSyncWorkClicked));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(24, "\r\n        ");
                __builder2.OpenComponent<global::MudBlazor.MudItem>(25);
                __builder2.AddComponentParameter(26, "xs", (object)12);
                __builder2.AddComponentParameter(27, "sm", (object)12);
                __builder2.AddComponentParameter(28, "md", (object)8);
                __builder2.AddComponentParameter(29, "lg", (object)8);
                __builder2.AddComponentParameter(30, "xl", (object)8);
                __builder2.AddComponentParameter(31, "xxl", (object)8);
                __builder2.AddComponentParameter(32, "Class", (object)"myDataViewLocalDataOuterContainer");
                __builder2.AddAttribute(33, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3) =>
                {
                    // With a selected id the detail view is shown; with None the skeleton takes
                    // its place.
                    if (global::ElbeRix.Framework.Util.MaybeExtensions.TryGetValue<global::Client.Glossary.ExecutionId>(_applicationWithSyncWorkId, out var syncWorkAppId))
                    {
                        __builder3.OpenComponent<global::Client.Web.Component.Shared.Pages.Home.MyData.SyncWork.SyncWorkItemView>(34);
                        __builder3.AddComponentParameter(35, "ApplicationWithSyncWorkId", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Client.Glossary.ExecutionId>(syncWorkAppId));
                        // Keying by the execution id makes the renderer dispose the old
                        // SyncWorkItemView and create a new one when the id changes, instead of
                        // only updating the parameter on the same instance.
                        __builder3.SetKey(syncWorkAppId);
                        __builder3.CloseComponent();
                    }
                    else
                    {
                        __builder3.OpenComponent<global::Client.Web.Component.Shared.Pages.Home.MyData.SyncWork.SyncWorkItemViewSkeleton>(36);
                        __builder3.CloseComponent();
                    }
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
            // Adds an empty bottom container after the grid.
            __builder.AddMarkupContent(37, "\r\n    <div class=\"syncWorkBottomContainer\"></div>");
            __builder.CloseElement();
        }
        /// <summary>
        /// Replaces any earlier selection. The rerender passes the new id to both the list, for
        /// highlighting, and the detail column.
        /// </summary>
        private void OnApplicationWithSyncWorkClicked(ExecutionId executionId)
        {
            _applicationWithSyncWorkId = new Some<ExecutionId>(executionId);
            StateHasChanged();
        }
    }
}
