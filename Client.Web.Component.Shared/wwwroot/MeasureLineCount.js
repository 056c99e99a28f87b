// MeasureLineCountService: how many lines of text the element of the given id shows (0 when it is missing).
export function getLineCount(id) {
    const element = document.getElementById(id);
    if (!element) return 0;
    const style = getComputedStyle(element);
    const lineHeight = parseFloat(style.lineHeight) || parseFloat(style.fontSize) * 1.2;
    const height = element.clientHeight - parseFloat(style.paddingTop) - parseFloat(style.paddingBottom);
    return Math.round(height / lineHeight);
}
