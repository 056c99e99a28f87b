// Execution page: passes typed characters to the wedge scanner as one-character strings, a batch at a time
// (a scanner types a whole code in a few milliseconds). Enter is sent as "\n" and Tab as "\t". Unless wedge
// mode is forced on, keys typed into an editable field stay with the field.
const batchMilliseconds = 30;
const named = { Enter: '\n', Tab: '\t' };

function editable(element) {
    return !!element && (element.isContentEditable || ['INPUT', 'TEXTAREA', 'SELECT'].includes(element.tagName));
}

export function initialize(dotNetRef, forceOn) {
    let batch = [];
    let timer = null;
    const flush = () => {
        timer = null;
        const keys = batch;
        batch = [];
        dotNetRef.invokeMethodAsync('OnKeyboardValue', keys).catch(() => { });
    };
    const listener = e => {
        if (e.ctrlKey || e.altKey || e.metaKey) return;
        if (!forceOn && editable(document.activeElement)) return;
        const character = e.key.length === 1 ? e.key : named[e.key];
        if (character === undefined) return;
        batch.push(character);
        timer ??= setTimeout(flush, batchMilliseconds);
    };
    document.addEventListener('keydown', listener);

    return {
        dispose() {
            document.removeEventListener('keydown', listener);
            clearTimeout(timer);
        }
    };
}
