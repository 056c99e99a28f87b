// WindowSizeManagerService: tells .NET the window's width after each resize; size() gives it at once.
export function initialize(dotNetRef) {
    const listener = () => dotNetRef.invokeMethodAsync('WindowSize', window.innerWidth)
        .catch(() => window.removeEventListener('resize', listener));
    window.addEventListener('resize', listener);
    return { size: () => window.innerWidth };
}
