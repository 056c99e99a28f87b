/*
 * Carries the cancellation token for one infinite-scrolling item request.
 */
namespace Client.Web.Component.Shared.Components;

public sealed class InfiniteScrollingItemsProviderRequest(CancellationToken cancellationToken)
{
    public CancellationToken CancellationToken { get; } = cancellationToken;
}
