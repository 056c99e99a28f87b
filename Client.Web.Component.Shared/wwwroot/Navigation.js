// WebLinkService: the address the page was opened with.
export function getUrl() {
    return window.location.href;
}
