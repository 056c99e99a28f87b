/*
 * Renders the header row of a list-selection view: the title prompt, a search field, and a clear
 * button that appears while a filter is set. The ListSelectionSearchField child reports text,
 * open, focus and blur events, and each is forwarded to the view model through ChangeFilter,
 * FocusControl or BlurControl. OnInitialized subscribes to the window size manager so that a
 * breakpoint change re-renders the header, and Dispose unsubscribes with the stored token. On the
 * Xs breakpoint the title is hidden while the search field is open, and the search container then
 * takes the full width.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Client.ViewModels.Controls.ListSelectionFullscreen;
using Client.Web.Component.Shared.Pages.Execution.Controls.ListSelection;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Client.Web.Component.Shared.Pages.Execution.Controls
{
    public class ListSelectionListPromptControl : ComponentBase, IDisposable
    {
        [Parameter]
        [EditorRequired]
        public ListSelectionListViewModel ViewModel { get; set; } = null!;
        [Parameter]
        public Action CloseAction { get; set; } = null!;
        [Parameter]
        public Action? Render { get; set; }
        [Parameter]
        public bool IsDialog { get; set; }

        [Inject]
        private WindowSizeManagerService SizeManager { get; set; } = null!;
        /// <summary>
        /// Filled by AddComponentReferenceCapture during rendering, so it is null until the first
        /// render; the public methods therefore call through it with null-conditional access.
        /// </summary>
        private ListSelectionSearchField? _listSelectionSearchField;
        /// <summary>
        /// Flipped by OnSearchFieldOpen, and read both by the Xs title check and by
        /// SearchBarContainerStyle.
        /// </summary>
        private bool _searchFieldOpen;
        /// <summary>
        /// Set only in OnInitialized; Dispose skips unsubscribing while it is still null.
        /// </summary>
        private Guid? _token;

        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "listSelectionDialogTitle");
            // The two title branches exclude each other and use separate sequence numbers (2–6 and
            // 7–11), which keeps the render diff stable when the breakpoint changes. On Xs the
            // title only shows while the search field is closed.
            if (SizeManager.CurrentBreakpoint == Breakpoint.Xs && !_searchFieldOpen) {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "listSelectionPrompt");
                builder.AddAttribute(4, "style", "padding-top: 6px");
                builder.OpenComponent<ControlPrompt>(5);
                builder.AddComponentParameter(6, "Prompt", ViewModel.Title);
                builder.CloseComponent();
                builder.CloseElement();
            }
            if (SizeManager.CurrentBreakpoint != Breakpoint.Xs) {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "listSelectionPrompt");
                builder.AddAttribute(9, "style", "padding-top: 6px");
                builder.OpenComponent<ControlPrompt>(10);
                builder.AddComponentParameter(11, "Prompt", ViewModel.Title);
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "blueColor");
            builder.AddAttribute(14, "style", SearchBarContainerStyle);
            builder.OpenComponent<ListSelectionSearchField>(15);
            builder.AddComponentParameter(16, "StartSearchText", ViewModel.SearchFilter);
            builder.AddComponentParameter(17, "SearchHint", ViewModel.Strings?.Search);
            builder.AddComponentParameter(18, "SearchBarClassDesktop", "searchBarListSelectionDesktop");
            builder.AddComponentParameter(19, "SearchBarClassMobile", "searchBarListSelectionMobile");
            // Each callback is created with this component as receiver, so Blazor re-renders this
            // component after the handler runs.
            builder.AddComponentParameter(20, "OnTextChanged", EventCallback.Factory.Create<string>(this, OnSearchTextChanged));
            builder.AddComponentParameter(21, "OnSearchFieldOpen", EventCallback.Factory.Create<bool>(this, OnSearchFieldOpen));
            builder.AddComponentParameter(22, "OnSearchFieldFocus", EventCallback.Factory.Create(this, OnSearchFieldFocus));
            builder.AddComponentParameter(23, "OnSearchFieldBlur", EventCallback.Factory.Create(this, OnSearchFieldBlur));
            builder.AddComponentParameter(24, "IsDialog", IsDialog);
            builder.AddComponentReferenceCapture(25, field => _listSelectionSearchField = (ListSelectionSearchField)field);
            builder.CloseComponent();
            // The clear button exists only while the view model's filter differs from
            // string.Empty.
            if (ViewModel.SearchFilter != string.Empty) {
                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "listSelectionDialogClearSearchButton");
                builder.OpenComponent<MudIconButton>(28);
                builder.AddComponentParameter(29, "Size", Size.Medium);
                builder.AddComponentParameter(30, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18.3 5.71c-.39-.39-1.02-.39-1.41 0L12 10.59 7.11 5.7c-.39-.39-1.02-.39-1.41 0-.39.39-.39 1.02 0 1.41L10.59 12 5.7 16.89c-.39.39-.39 1.02 0 1.41.39.39 1.02.39 1.41 0L12 13.41l4.89 4.89c.39.39 1.02.39 1.41 0 .39-.39.39-1.02 0-1.41L13.41 12l4.89-4.89c.38-.38.38-1.02 0-1.4z\"/>");
                builder.AddComponentParameter(31, "Edge", Edge.Start);
                builder.AddComponentParameter(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearViewModelSearchText));
                builder.CloseComponent();
                builder.CloseElement();
            }
            // The first call closes the search container opened at sequence 12, and the second
            // closes the title div opened at sequence 0.
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override void OnInitialized() {
            _token = SizeManager.Subscribe(OnSizeChange);
            base.OnInitialized();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender) {
            if (firstRender) {
                // Focus is handed to the view model only once, after the first render.
                ViewModel.FocusControl();
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        private void OnSearchTextChanged(string searchedText) {
            ViewModel.ChangeFilter(searchedText);
        }

        private void OnSearchFieldOpen() {
            // Each call flips the flag instead of reading a reported state: opening focuses the
            // view model and closing blurs it.
            _searchFieldOpen = !_searchFieldOpen;
            if (_searchFieldOpen) {
                ViewModel.FocusControl();
            }
            else {
                ViewModel.BlurControl();
            }
            // The optional Render callback lets the owner react to the layout change caused by the
            // toggled flag.
            Render?.Invoke();
        }

        private void OnSearchFieldFocus() {
            ViewModel.FocusControl();
        }

        private void OnSearchFieldBlur() {
            ViewModel.BlurControl();
        }


        public void FocusPromptSearchField() {
            _listSelectionSearchField?.FocusSearchField();
        }

        /// <summary>
        /// Both the view model filter and the child's displayed text are cleared, so the two stay
        /// in agreement.
        /// </summary>
        public void ClearViewModelSearchText() {
            ViewModel.ChangeFilter(string.Empty);
            _listSelectionSearchField?.ClearSearchText();
        }

        private void OnSizeChange(Breakpoint breakpoint) {
            // InvokeAsync runs StateHasChanged on the renderer's dispatcher. The breakpoint
            // argument goes unused because rendering reads SizeManager.CurrentBreakpoint directly.
            InvokeAsync(StateHasChanged);
        }
        public void Dispose() {
            if (_token != null) {
                SizeManager.Unsubscribe(_token.Value);
            }
        }

        private string AdditionalStylingForDialog => IsDialog ? "padding-left: 16px; padding-right: 16px;" : string.Empty;
        /// <summary>
        /// When closed, the field is pushed to the right with 40px of left padding; when open, it
        /// spans the full width and adds 16px of horizontal padding in dialogs.
        /// </summary>
        private string SearchBarContainerStyle => !_searchFieldOpen
            ? "margin-left: auto; padding-left: 40px; display: flex; align-items: flex-end; position: relative;"
            : "width: 100%; " + AdditionalStylingForDialog + " display: flex; align-items: flex-end; position: relative;";
    }
}
