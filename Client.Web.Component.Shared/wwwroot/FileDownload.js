// FilePreviewHandlerService: hands a .NET stream to the browser as a download of the given file name.
export async function downloadFileFromStream(fileName, streamRef) {
    const blob = new Blob([await streamRef.arrayBuffer()]);
    const url = URL.createObjectURL(blob);
    const link = document.createElement('a');
    link.href = url;
    link.download = fileName ?? '';
    link.click();
    link.remove();
    URL.revokeObjectURL(url);
}
