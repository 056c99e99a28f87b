// TextAreaResizerService: lets the text area of the given id (or the one inside it) grow and shrink with its
// text. Null when there is no such text area.
export function initialize(id) {
    const element = document.getElementById(id);
    const textArea = element?.tagName === 'TEXTAREA' ? element : element?.querySelector('textarea');
    if (!textArea) return null;

    const fit = () => {
        textArea.style.height = 'auto';
        textArea.style.height = `${textArea.scrollHeight}px`;
    };
    const observer = new ResizeObserver(fit);
    textArea.addEventListener('input', fit);
    observer.observe(textArea.parentElement ?? textArea);
    fit();

    return {
        dispose() {
            textArea.removeEventListener('input', fit);
            observer.disconnect();
        }
    };
}
