// ProgressOverlay with a display delay: the overlay element shows only when the busy state lasts longer
// than the delay.
const overlays = new Map();

export function initializeProgressOverlay(delay, id) {
    overlays.set(id, { delay, timer: null });
}

export function startBusy(id) {
    const overlay = overlays.get(id);
    if (!overlay) return;
    clearTimeout(overlay.timer);
    overlay.timer = setTimeout(() => show(id, true), overlay.delay);
}

export function endBusy(id) {
    const overlay = overlays.get(id);
    if (overlay) clearTimeout(overlay.timer);
    show(id, false);
}

export function disposeProgressOverlay(id) {
    endBusy(id);
    overlays.delete(id);
}

function show(id, visible) {
    const element = document.getElementById(id);
    if (element) element.style.display = visible ? 'block' : 'none';
}
