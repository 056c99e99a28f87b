// Functions that the components call on the page itself (IJSRuntime, not a module). The host page includes
// this script: <script src="_content/Client.Web.Component.Shared/global.js"></script>
(() => {
    window.openLink = (url, target) => {
        window.open(url, target);
    };

    // Width of a scrollbar in this browser (0 where scrollbars overlay the content).
    window.getScrollbarWidth = () => {
        const probe = document.createElement('div');
        probe.style.cssText = 'position:absolute;top:-9999px;width:100px;height:100px;overflow:scroll;';
        document.body.appendChild(probe);
        const width = probe.offsetWidth - probe.clientWidth;
        probe.remove();
        return width;
    };

    // Whether the grid of the given id (its scrolling table container) scrolls sideways.
    window.gridHasHorizontalScrollBar = id => {
        const grid = document.getElementById(id);
        const container = grid?.querySelector('.mud-table-container') ?? grid;
        return !!container && container.scrollWidth > container.clientWidth;
    };

    // The index at the end of the focused list item's id ("...-item-3" gives 3); -1 when there is none.
    window.getActiveElementId = () => {
        const match = /(\d+)$/.exec(document.activeElement?.id ?? '');
        return match ? parseInt(match[1], 10) : -1;
    };

    window.onClickElement = id => {
        document.getElementById(id)?.click();
    };

    // A page embedded in a portal tells the portal that the run has ended, or asks it to widen its frame.
    function postToPortal(type) {
        if (window.parent !== window) window.parent.postMessage({ type }, '*');
    }

    window.postExecutionDone = () => postToPortal('executionDone');
    window.postExecutionExpand = () => postToPortal('executionExpand');

    // Themes: the page's data-theme attribute is "dark" or "light"; "Dark" and "Light" choose one, any other
    // theme follows the browser. The chosen theme is kept in local storage.
    const themeStorageKey = 'theme';
    const browserDark = () => matchMedia('(prefers-color-scheme: dark)').matches;
    const changeTheme = theme => {
        const dark = theme === 'Dark' || (theme !== 'Light' && browserDark());
        document.documentElement.dataset.theme = dark ? 'dark' : 'light';
    };

    window.ElbeRix = {
        HasDarkDataTheme: () => document.documentElement.dataset.theme === 'dark',
        IsBrowserSetToDarkMode: browserDark,
        ChangeTheme: changeTheme,
        SaveTheme(theme) {
            localStorage.setItem(themeStorageKey, theme);
            changeTheme(theme);
        },
        ChangeThemeFromStorage: () => changeTheme(localStorage.getItem(themeStorageKey) ?? 'Auto')
    };
})();
