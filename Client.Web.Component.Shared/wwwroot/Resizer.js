// DiagnosticPanel: dragging the handle resizes the drawer at the end of the root element. While dragging, the
// resize variable on the root places the shadow; on release the width variable takes the new width.
// Widths are pixel numbers or percentages of the root's width, given as text.
function pixels(value, root) {
    return value.endsWith('%') ? root.clientWidth * parseFloat(value) / 100 : parseFloat(value);
}

export function getResizeObject(args) {
    const handle = document.getElementById(args.elementId);
    const panel = document.getElementById(args.resizeId);
    const root = document.getElementById(args.rootId) ?? document.body;
    root.style.setProperty(args.widthVariable, `${pixels(args.defaultWidth, root)}px`);
    if (!handle || !panel) return { dispose: () => { } };

    let width = null;
    const widthAt = clientX => {
        const right = root.getBoundingClientRect().right;
        return Math.min(Math.max(right - clientX, pixels(args.minWidth, root)), pixels(args.maxWidth, root));
    };
    const move = e => {
        width = widthAt(e.clientX);
        root.style.setProperty(args.resizeVariable, `${width}px`);
    };
    const up = () => {
        document.removeEventListener('pointermove', move);
        document.removeEventListener('pointerup', up);
        root.classList.remove('diagnosticResizing');
        root.style.removeProperty(args.resizeVariable);
        if (width !== null) root.style.setProperty(args.widthVariable, `${width}px`);
    };
    const down = e => {
        e.preventDefault();
        width = null;
        root.classList.add('diagnosticResizing');
        document.addEventListener('pointermove', move);
        document.addEventListener('pointerup', up);
    };
    handle.addEventListener('pointerdown', down);

    return {
        dispose() {
            up();
            handle.removeEventListener('pointerdown', down);
        }
    };
}
