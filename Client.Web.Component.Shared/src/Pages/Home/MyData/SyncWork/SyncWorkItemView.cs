/*
 * Shows the sync work of one execution as a vertical timeline: the application title, a start
 * marker dated from the first entry's QueuedAt, and then one SyncWorkItem per entry.
 * ResolveViewModel builds the view model around a presenter that the injected IViewInjector
 * creates for ApplicationWithSyncWorkId. The view model's PropertyChanged and ContextualOpened
 * events trigger rerenders. When a contextual menu opens, its view model is stored and handed to
 * every SyncWorkItem.
 */
using Client.Glossary;
using Client.ViewModels;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Composition;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Framework.Util;
using MudBlazor;
using System.ComponentModel;

namespace Client.Web.Component.Shared.Pages.Home.MyData.SyncWork
{
    public class SyncWorkItemView : PresenterViewComponentBase<SyncWorkContentViewModel, ISyncWorkContentView, ISyncWorkContentViewPresenter>
    {
        /// <summary>
        /// Read by ResolveViewModel to create the presenter. SyncWorkView keys this component by
        /// the same id, so a different id produces a new component instance.
        /// </summary>
        [Parameter,EditorRequired]
        public ExecutionId ApplicationWithSyncWorkId { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "syncWorkInnerContainer");
            __builder.OpenComponent<MudBlazor.MudText>(2);
            __builder.AddComponentParameter(3, "Typo", (object)global::MudBlazor.Typo.body1);
            __builder.AddComponentParameter(4, "Class", (object)"mb-3");
            __builder.AddAttribute(5, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
            {
                __builder2.AddContent(6, ComponentViewModel.ApplicationTitle);
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(7, "\r\n    ");
            __builder.OpenComponent<MudBlazor.MudTimeline>(8);
            __builder.AddComponentParameter(9, "TimelineOrientation", (object)global::MudBlazor.TimelineOrientation.Vertical);
            __builder.AddComponentParameter(10, "TimelinePosition", (object)global::MudBlazor.TimelinePosition.Right);
            __builder.AddComponentParameter(11, "TimelineAlign", (object)global::MudBlazor.TimelineAlign.Start);
            __builder.AddAttribute(12, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
            {
                // The start marker appears only when there is at least one entry, which also keeps
                // the [0] index below in range.
                if (System.Linq.Enumerable.Any(ComponentViewModel.SyncWork))
                {
                    __builder2.OpenComponent<global::Client.Web.Component.Shared.Pages.Home.MyData.SyncWork.SyncWorkItemStart>(13);
                    // The start time is the QueuedAt of the first entry, formatted as a short date
                    // and time with null as the second argument.
                    __builder2.AddComponentParameter(14, "StartTime", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(global::ElbeRix.Framework.Util.DateTimeOffsetExtensions.ToShortDateAndTimeString(ComponentViewModel.SyncWork[0].QueuedAt, null)));
                    __builder2.CloseComponent();
                }
                foreach (var syncWorkItemViewModel in ComponentViewModel.SyncWork)
                {
                    __builder2.OpenElement(15, "div");
                    __builder2.OpenComponent<global::Client.Web.Component.Shared.Pages.Home.MyData.SyncWork.SyncWorkItem>(16);
                    __builder2.AddComponentParameter(17, "SyncWorkItemViewModel", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Client.ViewModels.SyncWorkItemViewModel>(syncWorkItemViewModel));
                    // Every item receives the same contextual-menu value. It is No until a menu
                    // first opens, and afterwards it holds the most recently opened menu.
                    __builder2.AddComponentParameter(18, "SyncWorkItemContextualMenuViewModel", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::ElbeRix.Framework.Util.IMaybe<global::Client.ViewModels.SyncWorkItemContextualMenuViewModel>>(_syncWorkItemContextualMenuViewModel));
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                }
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
        }

        /// <summary>
        /// Starts empty and is replaced each time the view model raises ContextualOpened.
        /// </summary>
        private IMaybe<SyncWorkItemContextualMenuViewModel> _syncWorkItemContextualMenuViewModel = Actually.No<SyncWorkItemContextualMenuViewModel>();

        /// <summary>
        /// The presenter is created for the current ApplicationWithSyncWorkId. The two event
        /// subscriptions made here are removed in Dispose.
        /// </summary>
        protected override SyncWorkContentViewModel ResolveViewModel()
        {
            var viewModel = new SyncWorkContentViewModel(
                        ViewInjector.SyncWorkContentViewPresenter(ApplicationWithSyncWorkId));
            viewModel.PropertyChanged += StateChanged;
            viewModel.ContextualOpened += OnContextualMenuOpened;
            return viewModel;
        }

        /// <summary>
        /// Wraps the opened menu's view model in Some and rerenders through InvokeAsync, because
        /// the event may arrive off the renderer's context.
        /// </summary>
        private async void OnContextualMenuOpened(object? sender, SyncWorkContextualMenuOpenEventArgs e)
        {
            _syncWorkItemContextualMenuViewModel = e.ViewModel.ToSome();
            await InvokeAsync(StateHasChanged);
        }

        private async void StateChanged(object? __, EventArgs ___)
        {
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Detaches the two handlers that ResolveViewModel attached to ComponentViewModel.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            ComponentViewModel.PropertyChanged -= StateChanged;
            ComponentViewModel.ContextualOpened -= OnContextualMenuOpened;
        }

        /// <summary>
        /// The factory that ResolveViewModel uses to obtain a presenter for a given execution id.
        /// </summary>
        [Inject]
        private IViewInjector ViewInjector { get; set; } = null!;
    }
}
