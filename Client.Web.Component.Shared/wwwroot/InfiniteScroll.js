// InfiniteScroll: watches the sentinel after the items and asks .NET for more items when it comes into view.
// After a load that brought new items the sentinel is looked at afresh (observing it again reports its current
// state), so a sentinel still in view asks for the next page.
export function initialize(sentinel, dotNetRef) {
    if (!sentinel || !('IntersectionObserver' in window)) {
        return { isSuccessful: () => false };
    }

    let newItems = false;
    const recheck = () => {
        if (!newItems) return;
        newItems = false;
        observer.unobserve(sentinel);
        observer.observe(sentinel);
    };
    const observer = new IntersectionObserver(entries => {
        if (entries.some(entry => entry.isIntersecting)) {
            dotNetRef.invokeMethodAsync('LoadMoreItems').then(recheck, () => { });
        }
    });
    observer.observe(sentinel);

    return {
        isSuccessful: () => true,
        onNewItems: () => { newItems = true; },
        dispose: () => observer.disconnect()
    };
}
