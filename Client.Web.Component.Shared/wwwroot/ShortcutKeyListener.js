// KeyEventService: forwards every key pressed on the page to .NET, which hands it to its listeners.
export function initialize(dotNetRef) {
    const listener = e => {
        dotNetRef.invokeMethodAsync('OnKeyEventDown', {
            key: e.key, code: e.code, location: e.location, repeat: e.repeat,
            ctrlKey: e.ctrlKey, shiftKey: e.shiftKey, altKey: e.altKey, metaKey: e.metaKey, type: e.type
        }, -1).catch(() => document.removeEventListener('keydown', listener));
    };
    document.addEventListener('keydown', listener);
    return { dispose: () => document.removeEventListener('keydown', listener) };
}
