// SubTaskDialog: brings the errand whose element id is the given row index into view.
export function ScrollToFragment(id) {
    document.getElementById(id)?.scrollIntoView({ block: 'center' });
}
