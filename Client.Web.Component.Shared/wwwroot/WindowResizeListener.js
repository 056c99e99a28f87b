// Calls the named [JSInvokable] method with the element's width and height whenever its size changes
// (also once at the start).
export function initialize(elementId, dotNetRef, methodName) {
    const element = document.getElementById(elementId);
    if (!element) return { dispose: () => { } };

    const observer = new ResizeObserver(() => {
        const rect = element.getBoundingClientRect();
        dotNetRef.invokeMethodAsync(methodName, Math.round(rect.width), Math.round(rect.height))
            .catch(() => observer.disconnect());
    });
    observer.observe(element);
    return { dispose: () => observer.disconnect() };
}
