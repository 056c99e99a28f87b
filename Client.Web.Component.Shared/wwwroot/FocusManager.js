// FocusManager: focus by element id, focus the first field inside an element, scroll an element into view.
export function focusElement(id) {
    document.getElementById(id)?.focus();
}

export function focusChildInput(id) {
    document.getElementById(id)?.querySelector('input, textarea, select, [contenteditable="true"]')?.focus();
}

export function scrollToFragmentView(id) {
    document.getElementById(id)?.scrollIntoView({ behavior: 'smooth', block: 'nearest' });
}
