/*
 * Shows a collapsible search text field with separate mobile and desktop instances.
 * _searchFieldOpen selects the CSS classes, inline styles and toggle icon markup, and every change
 * of the typed text is forwarded to the parent through the SearchedText setter. The component
 * subscribes to WindowSizeManagerService when initialised and re-renders on each breakpoint
 * change. The stored token lets Dispose unsubscribe. Focus requests wait for OnAfterRenderAsync,
 * because the MudTextField references exist only after the fields have rendered.
 */
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Threading.Tasks;

namespace Client.Web.Component.Shared.Pages.Execution.Controls.ListSelection
{
    public partial class ListSelectionSearchField : ComponentBase, IDisposable
    {
        #region Parameter + Binding

        [Inject] private WindowSizeManagerService SizeManager { get; set; }

        [Parameter] public EventCallback<string> OnTextChanged { get; set; }

        [Parameter] public string SearchHint { get; set; } = string.Empty;

        [Parameter] public EventCallback<bool> OnSearchFieldOpen { get; set; }

        [Parameter] public EventCallback OnSearchFieldFocus { get; set; }

        [Parameter] public EventCallback OnSearchFieldBlur { get; set; }

        [Parameter] public string SearchBarClassDesktop { get; set; } = string.Empty;

        [Parameter] public string SearchBarClassMobile { get; set; } = string.Empty;

        [Parameter] public string StartSearchText { get; set; } = string.Empty;

        [Parameter] public Action OnSearchTextChange { get; set; }

        [Parameter] public bool IsDialog { get; set; }

        /// <summary>
        /// Open gives a fixed inline position. Closed gives the dialog-only relative offset, or no
        /// style outside dialogs.
        /// </summary>
        private string SearchButtonStyle =>
            _searchFieldOpen ? "z-index: 999; top: 0px; right: 18px;" : DefaultButtonStyle;

        private string DefaultSearchButtonStyle => "top: 0px; right: 16px; position: relative;";

        private string DefaultButtonStyle => IsDialog ? DefaultSearchButtonStyle : string.Empty;

        /// <summary>
        /// For example, open with IsDialog and SearchBarClassMobile "m" gives "searchTextFieldInbox
        /// m". Open outside a dialog gives " m". Closed gives "searchTextFieldHide".
        /// </summary>
        private string SearchFieldAnimation => _searchFieldOpen ? DialogAnimationView + " " + SearchBarClassMobile : "searchTextFieldHide";

        private string DialogAnimationView => IsDialog ? "searchTextFieldInbox" : string.Empty;

        private string SearchFieldAnimationContainer => _searchFieldOpen ? "searchTextFieldListSelection" : "searchTextFieldHide";

        private const string CloseIcon =
            "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18.3 5.71c-.39-.39-1.02-.39-1.41 0L12 10.59 7.11 5.7c-.39-.39-1.02-.39-1.41 0-.39.39-.39 1.02 0 1.41L10.59 12 5.7 16.89c-.39.39-.39 1.02 0 1.41.39.39 1.02.39 1.41 0L12 13.41l4.89 4.89c.39.39 1.02.39 1.41 0 .39-.39.39-1.02 0-1.41L13.41 12l4.89-4.89c.38-.38.38-1.02 0-1.4z\"/>";

        private const string SearchIcon =
            "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";

        private string _searchedText = string.Empty;

        private string SearchedText
        {
            get => _searchedText;
            // The callback is started without awaiting on every assignment, including clears and
            // repeats of the same text.
            set
            {
                _searchedText = value;
                OnTextChanged.InvokeAsync(value);
            }
        }

        #endregion Parameter + Binding

        /// <summary>
        /// Stays null if OnInitialized never ran, which is why Dispose checks it before
        /// unsubscribing.
        /// </summary>
        private Guid? _token;
        private bool _shouldFocusSearchField;
        private bool _searchFieldOpen;
        private bool _mobileSearchBarOpen;

        private MudTextField<string> _searchTextFieldMobile;
        private MudTextField<string> _searchTextFieldDesktop;
        private bool _isFocused;

        protected override void OnInitialized()
        {
            // The subscription comes before the early return, so it happens whether or not start
            // text is given.
            _token = SizeManager.Subscribe(OnSizeChange);

            if (string.IsNullOrWhiteSpace(StartSearchText))
            {
                return;
            }
            // Writing the backing field directly pre-fills and opens the search without raising
            // OnTextChanged.
            _searchedText = StartSearchText;
            _searchFieldOpen = true;
        }

        /// <summary>
        /// Goes through the setter, so the parent is told the text is now empty.
        /// </summary>
        public void ClearSearchText() => SearchedText = string.Empty;

        private void OnSearchFieldVisibilityChange()
        {
            if (_mobileSearchBarOpen)
            {
                // Called without an argument, so the callback receives the default bool value.
                OnSearchFieldOpen.InvokeAsync();
            }
        }

        /// <summary>
        /// Returns one of two fixed SVG path strings chosen by _searchFieldOpen.
        /// </summary>
        private string SearchToggleIcon()
        {
            if (_searchFieldOpen)
            {
                return
                    "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18.3 5.71c-.39-.39-1.02-.39-1.41 0L12 10.59 7.11 5.7c-.39-.39-1.02-.39-1.41 0-.39.39-.39 1.02 0 1.41L10.59 12 5.7 16.89c-.39.39-.39 1.02 0 1.41.39.39 1.02.39 1.41 0L12 13.41l4.89 4.89c.39.39 1.02.39 1.41 0 .39-.39.39-1.02 0-1.41L13.41 12l4.89-4.89c.38-.38.38-1.02 0-1.4z\"/>";
            }
            return
                "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";
        }

        /// <summary>
        /// May be invoked from the size manager outside the renderer's context. InvokeAsync moves
        /// StateHasChanged onto the component's dispatcher.
        /// </summary>
        private void OnSizeChange(Breakpoint breakpoint)
        {
            if (SizeManager.IsMobile)
            {
                OnSearchFieldVisibilityChange();
            }

            InvokeAsync(StateHasChanged);
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Handles the focus requested by ToggleSearchField once the mobile field exists.
            // Clearing the flag stops later renders from taking focus again.
            if (_shouldFocusSearchField && _searchTextFieldMobile != null)
            {
                await _searchTextFieldMobile.FocusAsync();
                _shouldFocusSearchField = false;
            }

            // In dialogs the desktop field is focused once, on the first render where its
            // reference is set. _isFocused prevents refocusing after that.
            if (IsDialog && _searchTextFieldDesktop != null && !_isFocused)
            {
                await _searchTextFieldDesktop.FocusAsync();
                _isFocused = true;
            }

            await base.OnAfterRenderAsync(firstRender);
        }

        public void FocusSearchField()
        {
            // Fire-and-forget, and it does nothing when the desktop field has not rendered yet.
            _searchTextFieldDesktop?.FocusAsync();
        }

        private void ToggleSearchField()
        {
            if (_searchFieldOpen)
            {
                // Closing clears the text through the setter, so the parent also sees an empty
                // search.
                SearchedText = string.Empty;
            }

            _searchFieldOpen = !_searchFieldOpen;
            _shouldFocusSearchField = _searchFieldOpen;
            // Toggled separately from _searchFieldOpen. With StartSearchText given, the first
            // toggle turns _searchFieldOpen from true to false and _mobileSearchBarOpen from false
            // to true.
            _mobileSearchBarOpen = !_mobileSearchBarOpen;

            // Tries to focus the current mobile field right away. _shouldFocusSearchField repeats
            // the attempt after the next render, when the field may only just exist.
            _searchTextFieldMobile?.FocusAsync();

            OnSearchFieldOpen.InvokeAsync();
        }

        public void Dispose()
        {
            if (_token != null)
            {
                // Removes the OnSizeChange handler so the size manager no longer calls into this
                // disposed component.
                SizeManager.Unsubscribe(_token.Value);
            }
        }
    }
}
