/*
 * Shows a growing list of items that a provider delegate supplies, with a small sentinel div
 * rendered after the last item. After the first render the component imports a JS module and
 * passes it the sentinel element and a reference to itself; the JS side can then call
 * LoadMoreItems. Each load asks ItemsProvider for items, replaces the list, notifies the JS
 * instance and re-renders. The _loading flag keeps loads from overlapping and shows
 * LoadingTemplate while a load runs. DisposeAsync releases the token source, the JS instance, the
 * module and the .NET reference in that order.
 */
using Client.Web.Component.Shared.Misc;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Components;

public class InfiniteScroll<T> : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Filled by the capture on the sentinel div, so it only holds a usable element after the first
    /// render; this is why JS setup waits for OnAfterRenderAsync.
    /// </summary>
    private ElementReference _lastItemIndicator;
    
    [Inject] private IJSRuntime Js { get; set; } = null!;

    /// <summary>
    /// Each provider result replaces this list instead of being appended to it, so the provider
    /// must return every item that should be shown.
    /// </summary>
    private IEnumerable<T> _items = new List<T>();
    private DotNetObjectReference<InfiniteScroll<T>>? _currentComponentReference;

    private IMaybe<IJSObjectReference> _module = Actually.No<IJSObjectReference>();
    /// <summary>
    /// Null when "initialize" reported no success or after StopIntersectionObserver; while null,
    /// new items are not reported to JS.
    /// </summary>
    private IJSObjectReference? _instance;
    
    private bool _loading;

    /// <summary>
    /// Created on the first load and then reused, so every later request carries the same token; it
    /// is disposed in DisposeAsync.
    /// </summary>
    private CancellationTokenSource? _loadItemsCts;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ItemTemplate != null)
        {
            foreach (var item in _items)
            {
                // Wrapping each item in a display:contents div gives SetKey an element to key
                // without changing layout, so diffing keeps item identity when the list is
                // replaced.
                if (ItemKey != null)
                {
                    builder.OpenElement(0, "div");
                    builder.AddAttribute(1, "style", "display: contents;");
                    builder.SetKey(ItemKey(item));
                    builder.AddContent(2, ItemTemplate(item));
                    builder.CloseElement();
                }
                else
                {
                    builder.AddContent(3, ItemTemplate(item));
                }
            }
        }

        // While the first load runs the list is still empty, so EmptyTemplate and LoadingTemplate
        // can show together.
        if (EmptyTemplate != null && !_items.Any())
        {
            builder.AddContent(4, EmptyTemplate);
        }

        if (_loading)
        {
            builder.AddContent(5, LoadingTemplate);
        }

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "style", LastItemStyle);
        builder.AddElementReferenceCapture(8, value => _lastItemIndicator = value);
        builder.CloseElement();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            _module = await Js.ImportModule( "./_content/Client.Web.Component.Shared/InfiniteScroll.js");
            _currentComponentReference = DotNetObjectReference.Create(this);
            // The sentinel reference was captured during this first render, so it can be handed to
            // JS here.
            await CreateObserverInstance();
        }
    }

    /// <summary>
    /// Delegate that provides the items to display.
    /// </summary>
    /// <example>
    /// <code>
    /// <InfiniteScroll ItemsProvider="@_dataProvider" @ref="_virtualize">
    ///     <ItemTemplate>
    ///         <YourComponent Something="@context"/>
    ///     </ItemTemplate>
    /// </InfiniteScroll>
    /// </code>
    /// </example>
    [Parameter]
    public ItemsProviderRequestDelegate<T>? ItemsProvider { get; set; }

    [Parameter]
    public RenderFragment<T>? ItemTemplate { get; set; }

    [Parameter]
    public Func<T, object>? ItemKey { get; set; }

    /// <summary>
    /// Fragment that is shown when there are no items.
    /// </summary>
    [Parameter]
    public RenderFragment? EmptyTemplate { get; set; }
    
    /// <summary>
    /// Fragment that is shown when there are more items to load.
    /// </summary>
    [Parameter]
    public RenderFragment? LoadingTemplate { get; set; }

    /// <summary>
    /// 0 when unknown
    /// </summary>
    [Parameter]
    public int TotalItems { get; set; }

    /// <summary>
    /// Loads more items from the provider.
    /// </summary>
    [JSInvokable]
    public async Task LoadMoreItems()
    {
        // A call made while a load is still running is dropped, not queued.
        if (_loading)
        {
            return;
        }

        if (ItemsProvider is null)
        {
            return;
        }

        _loading = true;

        try //finally
        {
            _loadItemsCts ??= new CancellationTokenSource();

            // Renders before awaiting the provider so LoadingTemplate is visible during the
            // request.
            await InvokeAsync(StateHasChanged);

            // Only cancellation raised by this component's own token is swallowed; any other
            // exception escapes after the finally block clears _loading.
            try //catch
            {
                var request = new InfiniteScrollingItemsProviderRequest(_loadItemsCts.Token);
                var result = await ItemsProvider(request);
                // If the result holds no value, the current items stay as they were.
                if (result.TryGetValue(out IEnumerable<T>? itemsResult))
                {
                    _items = itemsResult;
                    if (_instance != null)
                    {
                        await _instance.InvokeVoidAsync("onNewItems");
                    }
                }
            }
            catch (OperationCanceledException oce) when (oce.CancellationToken == _loadItemsCts.Token)
            {
            }
        }
        finally
        {
            // Cleared in finally so a throwing provider does not block all later loads.
            _loading = false;
        }

        await InvokeAsync(StateHasChanged);
    }
    

    /// <summary>
    /// Drops the current JS instance and creates a new one against the current sentinel; if the
    /// module has not been imported yet, _instance stays null.
    /// </summary>
    public async Task ReInitialize()
    {
        await StopIntersectionObserver();
        
        await CreateObserverInstance();
    }

    private async Task StopIntersectionObserver()
    {
        if (_instance != null)
        {
            await _instance.InvokeVoidAsync("dispose");
        }
        if (_instance != null)
        {
            await _instance.DisposeAsync();
            _instance = null!;
        }
    }

    private async Task CreateObserverInstance()
    {
        if (_module.TryGetValue(out var js))
        {
            var response = await js.InvokeAsync<IJSObjectReference>("initialize",_lastItemIndicator, _currentComponentReference);
            // The returned object is kept only when its isSuccessful call returns true.
            _instance = await response.InvokeAsync<bool>("isSuccessful") ? response : null;
        }
    }

    public async ValueTask DisposeAsync()
    {
        if (_loadItemsCts != null)
        {
            _loadItemsCts.Dispose();
            _loadItemsCts = null;
        }

        await StopIntersectionObserver();
        
        if (_module.TryGetValue(out var js))
        {
            await js.DisposeAsync();
            _module = Actually.No<IJSObjectReference>();
        }

        _currentComponentReference?.Dispose();
        _currentComponentReference = null;
    }

    private string LastItemStyle
    {
        get
        {
            // Hides the sentinel once the known total is reached: with TotalItems 50 and 50 items
            // it gets display none, while TotalItems 0 (unknown) always keeps the 8px sentinel.
            if (TotalItems != 0 && TotalItems == _items.Count())
            {
                return "display: none";
            }
            return "height:8px; width: 100%;";
        }
    }
}
