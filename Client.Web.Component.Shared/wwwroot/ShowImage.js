// ImagePreviewService: shows an image in the <img> of the given id, from a URL or from a .NET stream. The object
// URL an element had from an earlier stream is released when it gets a new picture.
function replaceSource(element, src) {
    if (element.src.startsWith('blob:')) URL.revokeObjectURL(element.src);
    element.src = src;
}

export function setImageSrc(id, src) {
    const element = document.getElementById(id);
    if (element) replaceSource(element, src);
}

// True once the picture has been decoded and shown; false when the element is missing or the bytes are no image.
export async function setImage(id, streamRef) {
    const element = document.getElementById(id);
    if (!element) return false;
    const blob = new Blob([await streamRef.arrayBuffer()]);
    replaceSource(element, URL.createObjectURL(blob));
    try {
        await element.decode();
        return true;
    } catch {
        return false;
    }
}
