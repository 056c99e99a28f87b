// ScrollLockService: "hide" removes the scrollbar of the element of the given id (the page's html or body),
// "show" gives it back.
export function SetBodyCss(id, state) {
    const element = document.getElementById(id);
    if (element) element.style.overflow = state === 'hide' ? 'hidden' : '';
}
