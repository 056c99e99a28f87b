/*
 * Renders a selectable list whose items come from the view model in pages of ten through an
 * InfiniteScroll, with a footer that shows the total count and, when a CloseAction is given, an OK
 * button. Rendering is gated by _shouldRender: a view-model change, a page fetch or a property
 * change sets it, and OnAfterRenderAsync clears it after each render. A view-model change resets
 * the loaded count to zero, and the next after-render asks the scroller for its first page and
 * scrolls the list container back to the top. Row and category items are numbered from 1 while
 * they render, and FocusItem targets those same element ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Client.ViewModels.Controls;
using Client.ViewModels.Controls.ListSelectionFullscreen;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Pages.Execution.Controls.ListSelection;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Execution.Controls
{
    public class ListSelectionControl : BaseControl<ListSelectionListViewModel>
    {
        [Parameter]
        public Action? CloseAction { get; set; }

        [Parameter]
        public bool IsDialog { get; set; }

        [Inject]
        private FocusManager FocusManager { get; set; } = default!;

        [Inject]
        private IScrollManager ScrollManager { get; set; } = default!;

        [Parameter]
        public string ListSelectionId { get; set; } = string.Empty;

        /// <summary>
        /// In a dialog the layout fills the viewport height, capped at its container's height;
        /// elsewhere no inline size is set.
        /// </summary>
        private string SelectionLayoutStyle =>
            IsDialog ? "height: 100vh; max-height: 100%" : String.Empty;

        /// <summary>
        /// Captured by reference from the rendered InfiniteScroll and null until the first render
        /// completes, which is why both loads below check it first.
        /// </summary>
        private InfiniteScroll<ListSelectionFullscreenItemViewModel>? _scrollProvider;

        /// <summary>
        /// Read by ShouldRender and reset in every OnAfterRenderAsync, so the control renders again
        /// only after something sets it.
        /// </summary>
        private bool _shouldRender;
        /// <summary>
        /// Set by ViewModelChanged and consumed once in OnAfterRenderAsync to trigger the first
        /// page load and the scroll to the top.
        /// </summary>
        private bool _viewModelChanged;
        /// <summary>
        /// How many items from the start of model.Items have been handed to the scroller; FetchRows
        /// grows it by up to ten per call.
        /// </summary>
        private int _loaded;

        /// <summary>
        /// Running counter used while the item template renders, giving each row or category an
        /// index that starts at 1; it is reset before the scroller renders and on each fetch, so
        /// numbering restarts at the top of the list.
        /// </summary>
        private int _numberOfListItems;
        
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (TryGetViewModel(out var model))
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "style", "display: flex; flex: 1; max-height: 100%;");
                __builder.OpenComponent<MudBlazor.MudCard>(2);
                __builder.AddComponentParameter(3, "Style", (object) "flex: 1; display: flex; box-shadow: 0 0; flex-direction: unset;");
                __builder.AddAttribute(4, "ChildContent", (RenderFragment) (__builder2 =>
                {
                    __builder2.OpenComponent<MudBlazor.MudStack>(5);
                    __builder2.AddComponentParameter(6, "Class", (object) "listSelectionLayout");
                    __builder2.AddComponentParameter(7, "Spacing", (object) (int) 0);
                    __builder2.AddComponentParameter(8, "Style", (object) SelectionLayoutStyle);
                    __builder2.AddAttribute(9, "ChildContent", (RenderFragment) (__builder3 =>
                    {
                        __builder3.OpenElement(10, "div");
                        __builder3.AddAttribute(11, "style", "max-height: 100%; overflow-y: auto; flex-grow: 1;");
                        // The container's id is the control id, which OnAfterRenderAsync uses as a
                        // selector to scroll this container back to the top.
                        __builder3.AddAttribute(12, "id", (object) model.ControlId);
                        _numberOfListItems = 0;
                        // The arguments pair sequence numbers with values: the FetchRows provider,
                        // the item count, the item template, a skeleton loading template, an empty
                        // template, and a capture of the scroller into _scrollProvider.
                        __Blazor.Client.Web.Component.Shared.Pages.Execution.Controls.ListSelectionControl.TypeInference.CreateInfiniteScroll_0(__builder3, 13, 14, (Client.Web.Component.Shared.Components.ItemsProviderRequestDelegate<Client.ViewModels.Controls.ListSelectionFullscreen.ListSelectionFullscreenItemViewModel>) (async request => await this.FetchRows(request)), 15, model.Items.Count, 16, (RenderFragment<ListSelectionFullscreenItemViewModel>) (row => (RenderFragment) (__builder4 =>
                        {
                            var listItemIndexId = 0;
                            // Only category and row items get a number; any other item keeps 0, so
                            // such items share the suffix 0 and FocusItem with a positive index
                            // never targets them.
                            if (row is ListSelectionFullscreenCategoryViewModel or ListSelectionFullscreenRowViewModel)
                            {
                                _numberOfListItems ++;
                                listItemIndexId = _numberOfListItems;
                            }
                            
                            __builder4.OpenComponent<ListSelectionRowItemControl>(17);
                            __builder4.AddComponentParameter(18, "IndexId", (object) this.ListItemIndexId(listItemIndexId));
                            __builder4.AddComponentParameter(19, "ViewModel", (object) row);
                            __builder4.AddComponentParameter(20, "MakeItemStyleSpace", (object) model.MakeItemStyleSpace);
                            __builder4.AddComponentParameter(21, "AllowMulti", (object) model.AllowMulti);
                            // Clicking a row flips its selection; the same handler is passed
                            // whether or not AllowMulti is set.
                            __builder4.AddComponentParameter(22, "ChangeSelection", (Action<ListSelectionFullscreenRowViewModel>?) ChangeSelection);
                            __builder4.CloseComponent();
                        })), 23, (RenderFragment) (__builder4 =>
                        {
                            __builder4.OpenComponent<MudBlazor.MudSkeleton>(24);
                            __builder4.AddComponentParameter(25, "Animation", (object) MudBlazor.Animation.Wave);
                            __builder4.CloseComponent();
                        }), 26, (RenderFragment) (__builder4 =>
                        {
                            __builder4.OpenComponent<MudBlazor.MudText>(27);
                            __builder4.AddComponentParameter(28, "Style", (object) "min-height: 48px; height: calc(100% - 8px); padding: 8px; justify-content: center; align-items: center; display: flex");
                            // An empty SearchFilter means the list itself has no data; otherwise
                            // the filter matched nothing, so the no-search-results text is shown.
                            __builder4.AddAttribute(29, "ChildContent", (RenderFragment) (__builder5 => __builder5.AddContent(30, string.IsNullOrEmpty(model.SearchFilter) ? model.Strings?.NoDataAvailableText : model.Strings?.NoSearchResultsText)));
                            __builder4.CloseComponent();
                        }), 31, (Action<InfiniteScroll<ListSelectionFullscreenItemViewModel>>) (__value => _scrollProvider = __value));
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(32, "\r\n                ");
                        __builder3.OpenElement(33, "div");
                        __builder3.AddAttribute(34, "class", "listSelectionFooter");
                        __builder3.OpenElement(35, "div");
                        __builder3.AddAttribute(36, "style", "display: flex; float: right; align-items: center; min-height: 46px;");
                        __builder3.OpenComponent<MudBlazor.MudText>(37);
                        __builder3.AddComponentParameter(38, "Typo", (object) MudBlazor.Typo.body2);
                        __builder3.AddComponentParameter(39, "Style", (object) "margin-right: 16px; white-space: normal;");
                        __builder3.AddAttribute(40, "ChildContent", (RenderFragment) (__builder4 =>
                        {
                            __builder4.AddMarkupContent(41, "\r\n                            (");
                            __builder4.AddContent(42, $"{model.Strings?.ListSelectionTotalItemsText} {model.TotalAmount}");
                            __builder4.AddMarkupContent(43, ")\r\n                        ");
                        }));
                        __builder3.CloseComponent();
                        // The OK button appears only when the caller supplies CloseAction, and a
                        // click invokes that action.
                        if (CloseAction != null)
                        {
                            __builder3.OpenComponent<MudBlazor.MudButton>(44);
                            __builder3.AddComponentParameter(45, "OnClick", (object) EventCallback.Factory.Create<MouseEventArgs>(this, CloseAction));
                            __builder3.AddComponentParameter(46, "Variant", (object) MudBlazor.Variant.Filled);
                            __builder3.AddComponentParameter(47, "Color", (object) MudBlazor.Color.Primary);
                            __builder3.AddAttribute(48, "ChildContent", (RenderFragment) (__builder4 => __builder4.AddContent(49, model.Strings?.OK)));
                            __builder3.CloseComponent();
                        }
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                    }));
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();
                __builder.CloseElement();
            }
        }

        /// <summary>
        /// IsDialog and CloseAction are set from the incoming parameters before the base call, so
        /// they already hold the new values while the base class handles the rest; a parameter that
        /// is absent leaves its previous value.
        /// </summary>
        public override Task SetParametersAsync(ParameterView parameters)
        {
            if (parameters.TryGetValue(nameof(IsDialog), out bool value))
            {
                IsDialog = value;
            }
        
            if (parameters.TryGetValue(nameof(CloseAction), out Action? action))
            {
                CloseAction = action;
            }
        
            return base.SetParametersAsync(parameters);
        }

        /// <summary>
        /// Resetting _loaded makes the next FetchRows start again at the first item of the new
        /// list.
        /// </summary>
        protected override void ViewModelChanged(ListSelectionListViewModel model)
        {
            _loaded = 0;
            _shouldRender = true;
            _viewModelChanged = true;
        }

        /// <summary>
        /// Builds the same id that the row with this index received at render time; for example,
        /// index 3 with ListSelectionId "x" gives "x-list-selection-item-3".
        /// </summary>
        public async Task FocusItem(int index)
        {
            var indexId = ListItemIndexId(index);
            await FocusManager.FocusElement(indexId);
        }

        protected override bool ShouldRender() => _shouldRender;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (_viewModelChanged && TryGetViewModel(out var model))
            {
                // Cleared first, so this load and scroll run once per view-model change.
                _viewModelChanged = false;

                if (_scrollProvider is not null)
                {
                    // Because _loaded was reset to 0, this load starts with the first ten items.
                    await _scrollProvider.LoadMoreItems();
                }

                // The attribute selector finds the list container by its id.
                await ScrollManager.ScrollToTopAsync($"[id='{model.ControlId}']");
            }

            // Reset after every render, so a later render needs a fresh trigger from a fetch, a
            // property change or a new view model.
            _shouldRender = false;
            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Extends _loaded by up to ten and returns the first _loaded items, or No when there is no
        /// view model or nothing new to load. For example, with 25 items, successive calls return
        /// 10, 20 and 25 items, then No.
        /// </summary>
        private Task<ElbeRix.Framework.Util.IMaybe<IEnumerable<ListSelectionFullscreenItemViewModel>>> FetchRows(InfiniteScrollingItemsProviderRequest request)
        {
            if (!TryGetViewModel(out var model)) 
                return Task.FromResult(ElbeRix.Framework.Util.Actually.No<IEnumerable<ListSelectionFullscreenItemViewModel>>());

            var start = _loaded;
            var end = _loaded + 10;
            // Clamp so the page never runs past the end of the list.
            if (model.Items.Count < end) end = model.Items.Count;

            // Only an exact match means nothing new; if the list shrank below _loaded, end is
            // smaller than start, and the call falls through and shrinks _loaded to the list's
            // size.
            if (end == start)
                return Task.FromResult(ElbeRix.Framework.Util.Actually.No<IEnumerable<ListSelectionFullscreenItemViewModel>>());
            
            _loaded = end;
            _shouldRender = true;
            // Numbering restarts so the re-rendered rows are counted from 1 again.
            _numberOfListItems = 0;
            // The result holds the whole prefix from the first item, not just the newly added
            // page.
            return Task.FromResult(model.Items.Take(_loaded).ToSome());
        }

        /// <summary>
        /// When Items changes, this handler may pull a page itself; it then forces a render
        /// whenever a view model is present.
        /// </summary>
        protected override async void OnPropertyChanged(object b, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!TryGetViewModel(out var model)) return;

            if ((e.PropertyName?.Equals(nameof(model.Items)) ?? false) && _scrollProvider is not null)
            {
                // Loads when the first page is not yet full and more items exist, or when the list
                // has shrunk below what was loaded. For example, with _loaded at 10 and Items
                // shrinking to 4, FetchRows sets _loaded to 4 and returns those 4 items; with
                // _loaded at 10 and 30 items, nothing loads here and further pages are left to the
                // scroller.
                if (_loaded < 10 && model.Items.Count > _loaded ||
                    _loaded > model.Items.Count)
                {
                    await _scrollProvider.LoadMoreItems();
                }
            }

            _shouldRender = true;
            // InvokeAsync runs StateHasChanged on the component's dispatcher, because the change
            // notification may arrive from outside it.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Static toggle passed to each row component; it only flips the row's IsSelected.
        /// </summary>
        private static void ChangeSelection(ListSelectionFullscreenRowViewModel row)
        {
            row.IsSelected = !row.IsSelected;
        }
        
        private string ListItemIndexId(int id) => $"{ListSelectionId}-list-selection-item-{id}";
    }
}
