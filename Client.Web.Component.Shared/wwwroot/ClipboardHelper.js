// ClipboardScriptHelper: puts the text on the clipboard and gives it back.
export async function copyToClipboard(text) {
    await navigator.clipboard.writeText(text);
    return text;
}
