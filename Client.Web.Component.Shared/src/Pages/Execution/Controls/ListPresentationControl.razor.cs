/*
 * Renders a view model's rows as an infinitely scrolling list inside a card, with a footer that
 * shows the total row count. The InfiniteScroll component pulls rows through FetchRows, which
 * hands out a growing prefix of the model's Items ten at a time and tracks progress in _loaded.
 * Rendering is gated by _shouldRender: the handlers that change what is shown set it, and
 * OnAfterRenderAsync clears it after each render. When the view model is replaced,
 * ViewModelChanged resets paging, and the next render reloads the first block and scrolls the list
 * back to the top.
 */
using Client.ViewModels.Controls;
using Client.ViewModels.Controls.ListPresentation;
using Client.Web.Component.Shared.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListPresentation;
using ElbeRix.Framework.Util;
using System.ComponentModel;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

public partial class ListPresentationControl : BaseControl<ListPresentationListViewModel>
{
    /// <summary>
    /// Captured from the rendered InfiniteScroll on each render and null until the first render, so
    /// callers check it before asking for more rows.
    /// </summary>
    private InfiniteScroll<ListPresentationListItemViewModel>? _scrollProvider;
    /// <summary>
    /// Count of leading Items already handed to the scroller; FetchRows advances it by up to 10 and
    /// ViewModelChanged resets it to 0.
    /// </summary>
    private int _loaded = 0;
    private bool _shouldRender = false;
    /// <summary>
    /// Set by ViewModelChanged and consumed once in OnAfterRenderAsync, so the reload and
    /// scroll-to-top run only after the component has rendered with the new model.
    /// </summary>
    private bool _viewModelChanged = false;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (TryGetViewModel(out var model))
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "listPresentationContainer");
            __builder.OpenComponent<MudCard>(2);
            __builder.AddComponentParameter(3, "Class", "listPresentationWrapper");
            __builder.AddAttribute(4, "ChildContent", (RenderFragment)(__builder2 =>
            {
                __builder2.OpenComponent<MudStack>(5);
                __builder2.AddComponentParameter(6, "Class", "listSelectionLayout");
                __builder2.AddComponentParameter(7, "Spacing", 0);
                __builder2.AddAttribute(8, "ChildContent", (RenderFragment)(__builder3 => RenderContent(__builder3, model!)));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
        }
    }

    private void RenderContent(RenderTreeBuilder __builder3, ListPresentationListViewModel model)
    {
        __builder3.OpenElement(9, "div");
        __builder3.AddAttribute(10, "class", "listPresentationContent");
        // OnAfterRenderAsync finds this scroll container through its id, and tabindex 0 makes it
        // focusable.
        __builder3.AddAttribute(11, "id", model.ControlId);
        __builder3.AddAttribute(12, "tabindex", "0");
        __builder3.OpenComponent<InfiniteScroll<ListPresentationListItemViewModel>>(13);
        __builder3.AddComponentParameter(14, "ItemsProvider",
            new ItemsProviderRequestDelegate<ListPresentationListItemViewModel>(FetchRows));
        // TotalItems follows Items.Count; TotalRowsCount is only shown in the footer.
        __builder3.AddComponentParameter(15, "TotalItems", model.Items.Count);
        __builder3.AddComponentParameter(16, "ChildContent",
            (RenderFragment<ListPresentationListItemViewModel>)(row => RenderListItem(model, row)));
        __builder3.AddComponentParameter(21, "LoadingContent", (RenderFragment)(__builder4 =>
        {
            __builder4.OpenComponent<MudSkeleton>(22);
            __builder4.AddComponentParameter(23, "Animation", Animation.Wave);
            __builder4.CloseComponent();
        }));
        __builder3.AddComponentParameter(24, "EmptyContent", (RenderFragment)(__builder4 =>
        {
            __builder4.OpenComponent<MudText>(25);
            __builder4.AddComponentParameter(26, "Class", "listSelectionNoData");
            __builder4.AddAttribute(27, "ChildContent", (RenderFragment)(__builder5 =>
            {
                __builder5.AddContent(28, model.Strings?.NoDataAvailableText);
            }));
            __builder4.CloseComponent();
        }));
        __builder3.AddComponentReferenceCapture(29, value => _scrollProvider = (InfiniteScroll<ListPresentationListItemViewModel>)value);
        __builder3.CloseComponent();
        __builder3.CloseElement();
        __builder3.OpenElement(31, "div");
        __builder3.AddAttribute(32, "class", "listSelectionFooter");
        __builder3.OpenElement(33, "div");
        __builder3.AddAttribute(34, "class", "listSelectionFooterContent");
        __builder3.OpenComponent<MudText>(35);
        __builder3.AddComponentParameter(36, "Typo", Typo.body2);
        __builder3.AddComponentParameter(37, "Style", "margin-right: 16px; white-space: normal;");
        __builder3.AddAttribute(38, "ChildContent", (RenderFragment)(__builder4 =>
        {
            __builder4.AddContent(39, model.Strings?.ListSelectionTotalItemsText);
            __builder4.AddContent(40, ": ");
            __builder4.AddContent(41, model.TotalRowsCount);
        }));
        __builder3.CloseComponent();
        __builder3.CloseElement();
        __builder3.CloseElement();
    }

    private RenderFragment RenderListItem(ListPresentationListViewModel model, ListPresentationListItemViewModel row)
        => __builder4 =>
    {
        __builder4.OpenComponent<ListPresentationRowItemControl>(17);
        __builder4.AddComponentParameter(18, "ViewModel", row);
        // Rows report clicks to the list model's OnRowClick, and HasRowStyles tells each row to
        // reserve space for a style marker.
        __builder4.AddComponentParameter(19, "ClickRow", (Action<ListPresentationPosition>)model.OnRowClick);
        __builder4.AddComponentParameter(20, "MakeItemStyleSpace", model.HasRowStyles);
        __builder4.CloseComponent();
    };

    protected override void ViewModelChanged(ListPresentationListViewModel model)
    {
        _loaded = 0;
        _shouldRender = true;
        _viewModelChanged = true;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (_viewModelChanged && TryGetViewModel(out var model))
        {
            _viewModelChanged = false;
            if (_scrollProvider != null)
            {
                await _scrollProvider.LoadMoreItems();
            }
            // The quoted attribute selector matches ControlId as a plain string, so ids that start
            // with a digit or hold characters not allowed in a CSS identifier still match.
            await ScrollManager.ScrollToTopAsync($"[id='{model!.ControlId}']");
        }
        // Cleared after every render, so the component stays static until an event sets the flag
        // again.
        _shouldRender = false;
        await base.OnAfterRenderAsync(firstRender);
    }

    protected override bool ShouldRender()
    {
        // Suppresses the re-renders Blazor would otherwise do after parameter sets and events;
        // only ViewModelChanged, FetchRows and OnPropertyChanged open the gate.
        return _shouldRender;
    }

    [Inject]
    private IScrollManager ScrollManager { get; set; } = default!;

    private Task<IMaybe<IEnumerable<ListPresentationListItemViewModel>>> FetchRows(
        InfiniteScrollingItemsProviderRequest request)
    {
        if (!TryGetViewModel(out var model))
            return Task.FromResult(Actually.No<IEnumerable<ListPresentationListItemViewModel>>());

        // Example with 25 items: successive calls return the first 10, then 20, then 25 items, and
        // a fourth call returns No, which ends loading. If Items has shrunk below _loaded,
        // nextIndex drops to the new count and the shorter prefix is returned.
        var lastIndex = _loaded;
        var nextIndex = _loaded + 10;
        if (model.Items.Count < nextIndex)
        {
            nextIndex = model.Items.Count;
        }

        if (nextIndex == lastIndex)
            return Task.FromResult(Actually.No<IEnumerable<ListPresentationListItemViewModel>>());

        _loaded = nextIndex;
        _shouldRender = true;
        // The whole prefix up to _loaded is returned each time, not only the newly added block.
        return Task.FromResult(model.Items.Take(_loaded).ToSome());
    }

    protected override async void OnPropertyChanged(object? _, PropertyChangedEventArgs e)
    {
        if (!TryGetViewModel(out var model))
        {
            return;
        }
        if (e.PropertyName?.Equals(nameof(model.Items)) == true && _scrollProvider != null)
        {
            //If the record is shown by scrolling and is not completely filled and a new record is added to the list, then the record does not load other than by scrolling again
            if ((_loaded < 10 && model.Items.Count > _loaded) || _loaded > model.Items.Count)
            {
                // Example: with 4 rows loaded and Items grown to 6, the first condition holds and
                // FetchRows returns all 6; with 20 loaded and Items shrunk to 15, the second holds
                // and the prefix shrinks to 15.
                await _scrollProvider.LoadMoreItems();
            }
        }

        _shouldRender = true;
        // InvokeAsync runs StateHasChanged on the renderer's dispatcher, because the property
        // change can be raised outside it.
        await InvokeAsync(StateHasChanged);
    }
}
