// Signature pad (CanvasSignature): draws with the pointer on the canvas and tells .NET after each stroke,
// which then reads the drawing as a PNG data URL.
const pads = new Map();

export function addPad(dotNetRef, canvas) {
    canvas.width = canvas.parentElement.clientWidth;
    canvas.height = canvas.parentElement.clientHeight;
    canvas.style.touchAction = 'none';
    const context = canvas.getContext('2d');
    context.lineWidth = 2;
    context.lineCap = 'round';
    context.lineJoin = 'round';
    let drawing = false;

    const point = e => {
        const rect = canvas.getBoundingClientRect();
        return [(e.clientX - rect.left) * canvas.width / rect.width, (e.clientY - rect.top) * canvas.height / rect.height];
    };
    const down = e => {
        drawing = true;
        canvas.setPointerCapture(e.pointerId);
        context.beginPath();
        context.moveTo(...point(e));
    };
    const move = e => {
        if (!drawing) return;
        context.lineTo(...point(e));
        context.stroke();
    };
    const up = () => {
        if (!drawing) return;
        drawing = false;
        dotNetRef.invokeMethodAsync('SignatureDataChangedAsync');
    };
    const handlers = { pointerdown: down, pointermove: move, pointerup: up, pointercancel: up };
    Object.entries(handlers).forEach(([name, handler]) => canvas.addEventListener(name, handler));
    pads.set(canvas, handlers);
}

// The image comes as a data URL or as bare base64 PNG text.
export function updatePadImage(canvas, url) {
    const image = new Image();
    image.onload = () => {
        const context = canvas.getContext('2d');
        context.clearRect(0, 0, canvas.width, canvas.height);
        context.drawImage(image, 0, 0);
    };
    image.src = url.startsWith('data:') ? url : `data:image/png;base64,${url}`;
}

export function clearPad(canvas) {
    canvas.getContext('2d').clearRect(0, 0, canvas.width, canvas.height);
}

export function getUrl(canvas) {
    return canvas.toDataURL('image/png');
}

export function disposePad(canvas) {
    const handlers = pads.get(canvas);
    if (!handlers) return;
    Object.entries(handlers).forEach(([name, handler]) => canvas.removeEventListener(name, handler));
    pads.delete(canvas);
}
