// ImageAnnotation: turns the picture's bytes into an object URL the image editor opens, records the file name
// and type on the editor's element before a save, and releases the URL.
export async function get(streamRef) {
    const blob = new Blob([await streamRef.arrayBuffer()]);
    return URL.createObjectURL(blob);
}

export function setFileInfo(dataId, fileName, fileType) {
    const element = document.getElementById(dataId);
    if (!element) return;
    element.dataset.fileName = fileName;
    element.dataset.fileType = fileType;
}

export function remove(url) {
    URL.revokeObjectURL(url);
}
