// MonacoScriptHelper: the "flowscript" language of the script editors (its colouring and theme), and type
// checking through .NET: Check(source) gives errors {message, start, length} (character offsets), shown as
// markers on the editor's model; GetHints(source, offset) gives suggestions {label} for completion.
const language = 'flowscript';
const checkDelayMilliseconds = 300;

export function SetupMonaco() {
    if (monaco.languages.getLanguages().some(l => l.id === language)) return;
    monaco.languages.register({ id: language });
    monaco.languages.setMonarchTokensProvider(language, {
        keywords: ['true', 'false', 'null', 'text', 'number', 'boolean', 'datetime', 'binary', 'any'],
        tokenizer: {
            root: [
                [/@'[^']*'/, 'number.date'],
                [/[a-zA-Z_]\w*/, { cases: { '@keywords': 'keyword', '@default': 'identifier' } }],
                [/\d+(\.\d+)?/, 'number'],
                [/'([^'\\]|\\.)*'/, 'string'],
                [/"([^"\\]|\\.)*"/, 'string'],
                [/[{}()[\]]/, '@brackets'],
                [/[!<>=+\-*/&|.,:?]+/, 'operator']
            ]
        }
    });
    const dark = document.documentElement.dataset.theme === 'dark';
    monaco.editor.defineTheme(language, {
        base: dark ? 'vs-dark' : 'vs',
        inherit: true,
        rules: [
            { token: 'keyword', foreground: dark ? '569cd6' : '0000ff' },
            { token: 'string', foreground: dark ? 'ce9178' : 'a31515' },
            { token: 'number', foreground: dark ? 'b5cea8' : '098658' }
        ],
        colors: {}
    });
    monaco.editor.setTheme(language);
}

export function SetupTypeChecker(dotNetRef, modelUri) {
    monaco.languages.registerCompletionItemProvider(language, {
        async provideCompletionItems(model, position) {
            const word = model.getWordUntilPosition(position);
            const range = new monaco.Range(position.lineNumber, word.startColumn, position.lineNumber, word.endColumn);
            const hints = await dotNetRef.invokeMethodAsync('GetHints', model.getValue(), model.getOffsetAt(position));
            return {
                suggestions: hints.map(hint => ({
                    label: hint.label, insertText: hint.label, kind: monaco.languages.CompletionItemKind.Text, range
                }))
            };
        }
    });

    const model = monaco.editor.getModel(monaco.Uri.parse(modelUri));
    if (!model) return;
    let timer = null;
    const check = async () => {
        const errors = await dotNetRef.invokeMethodAsync('Check', model.getValue());
        monaco.editor.setModelMarkers(model, language, errors.map(error => {
            const start = model.getPositionAt(error.start);
            const end = model.getPositionAt(error.start + Math.max(error.length, 1));
            return {
                message: error.message, severity: monaco.MarkerSeverity.Error,
                startLineNumber: start.lineNumber, startColumn: start.column,
                endLineNumber: end.lineNumber, endColumn: end.column
            };
        }));
    };
    model.onDidChangeContent(() => {
        clearTimeout(timer);
        timer = setTimeout(check, checkDelayMilliseconds);
    });
    check();
}
