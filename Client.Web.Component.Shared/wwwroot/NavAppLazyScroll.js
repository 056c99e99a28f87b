// NavAppExecutionView: asks .NET for more content of a scroll container when it is scrolled near its end
// along its axis ("Horizontal" or "Vertical"). Once per content size, so a pending request is not repeated.
const threshold = 64;

export function create(dotNetRef, methodName) {
    const watched = new Map();

    const check = (id, element, horizontal, state) => {
        const size = horizontal ? element.scrollWidth : element.scrollHeight;
        const end = horizontal
            ? element.scrollLeft + element.clientWidth
            : element.scrollTop + element.clientHeight;
        if (size - end > threshold || state.requestedAt === size) return;
        state.requestedAt = size;
        dotNetRef.invokeMethodAsync(methodName, id).catch(() => { });
    };

    const unobserve = id => {
        const state = watched.get(id);
        if (!state) return;
        state.element.removeEventListener('scroll', state.listener);
        watched.delete(id);
    };

    return {
        observe(id, domId, axis) {
            const element = document.getElementById(domId);
            const current = watched.get(id);
            if (current && current.element === element) {
                check(id, element, current.horizontal, current);
                return;
            }
            unobserve(id);
            if (!element) return;
            const state = { element, horizontal: axis === 'Horizontal', requestedAt: -1 };
            state.listener = () => check(id, element, state.horizontal, state);
            element.addEventListener('scroll', state.listener, { passive: true });
            watched.set(id, state);
            check(id, element, state.horizontal, state);
        },
        unobserve,
        dispose() {
            [...watched.keys()].forEach(unobserve);
        }
    };
}
