/*
 * Outlined, single-line search box that reports every text change to the parent through
 * OnTextChanged. Immediate mode pushes each keystroke into the SearchedText setter, which stores
 * the text and raises the callback. On initialization the component subscribes to the window size
 * manager and re-renders on breakpoint changes. Dispose removes that subscription using the saved
 * token. A captured reference to the inner MudTextField lets the parent move focus into it through
 * FocusSearchField.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Client.Web.Component.Shared.Services;

namespace Client.Web.Component.Shared.Pages.Organization
{
    public class EnvironmentOrganizationSearchField : ComponentBase, IDisposable
    {
        [Inject] private WindowSizeManagerService SizeManager { get; set; } = null!;
        
        [Parameter] 
        public EventCallback<string> OnTextChanged { get; set; }
        
        [Parameter] 
        public string SearchHint { get; set; } = string.Empty;
        
        [Parameter] 
        public string SearchBarClassDesktop { get; set; } = string.Empty;
        
        [Parameter] 
        public string SearchButtonStyle { get; set; } = string.Empty;
        
        [Parameter] 
        public string SearchFieldAnimation { get; set; } = "searchTextFieldHide";
        
        [Parameter]
        public System.Action OnSearchTextChange { get; set; } = null!;
        
        [Parameter]
        public bool SearchFieldOpen { get; set; }

        private string _searchedText = string.Empty;
        /// <summary>
        /// Every assignment, including one that repeats the current text, raises OnTextChanged. The
        /// returned task is not awaited, so the setter returns before the parent's handler
        /// finishes.
        /// </summary>
        private string SearchedText
        {
            get => _searchedText;
            set
            {
                _searchedText = value;
                OnTextChanged.InvokeAsync(value);
            }
        }
        /// <summary>
        /// Caller classes come first, followed by the fixed desktop search classes. For example,
        /// "wide" renders as "wide searchTextFieldDesktop environmentOrganizationSearch".
        /// </summary>
        private string SearchFieldClassDesktop => SearchBarClassDesktop + " searchTextFieldDesktop environmentOrganizationSearch";
        /// <summary>
        /// Null until OnInitialized subscribes. Dispose checks it so a component disposed before
        /// initialization does not unsubscribe.
        /// </summary>
        private System.Guid? _token;
        
        /// <summary>
        /// Set by the reference capture during rendering. It stays null until the first render
        /// completes.
        /// </summary>
        private MudTextField<string>? _searchTextField;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "position: relative;");
            builder.OpenElement(2, "div");
            builder.OpenComponent<MudTextField<string>>(3);
            builder.AddComponentParameter(4, "Immediate", true);
            builder.AddComponentParameter(5, "Placeholder", SearchHint);
            builder.AddComponentParameter(6, "Variant", Variant.Outlined);
            builder.AddComponentParameter(7, "Lines", 1);
            builder.AddComponentParameter(8, "Clearable", false);
            builder.AddComponentParameter(9, "InputType", InputType.Text);
            builder.AddComponentParameter(10, "Margin", Margin.Dense);
            builder.AddComponentParameter(11, "Class", SearchFieldClassDesktop);
            builder.AddComponentParameter(12, "Adornment", Adornment.Start);
            builder.AddComponentParameter(13, "AdornmentIcon", Icons.Material.Filled.Search);
            builder.AddComponentParameter(14, "AdornmentColor", Color.Inherit);
            builder.AddComponentParameter(15, "Value", SearchedText);
            // Two-way binding: the field's new value goes through the SearchedText setter, so
            // typing both updates the displayed value and notifies the parent.
            builder.AddComponentParameter(16, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SearchedText = value));
            builder.AddComponentReferenceCapture(17, reference => _searchTextField = (MudTextField<string>)reference);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            _token = SizeManager.Subscribe(OnSizeChange);
            base.OnInitialized();
        }
        
        /// <summary>
        /// Does nothing if the field has not been rendered yet. The focus task is not awaited.
        /// </summary>
        public void FocusSearchField()
        {
            _searchTextField?.FocusAsync();
        }
        
        /// <summary>
        /// The breakpoint value is ignored. Any size change just triggers a re-render.
        /// </summary>
        private void OnSizeChange(Breakpoint breakpoint)
        {
            // The size manager may raise this outside the renderer's synchronization context, so
            // StateHasChanged is dispatched through InvokeAsync.
            _ = InvokeAsync(StateHasChanged);
        }
        
        public void Dispose()
        {
            // The token is released here so the size manager stops calling back into this
            // instance.
            if (_token.HasValue)
            {
                SizeManager.Unsubscribe(_token.Value);
            }
        }
    }
}
