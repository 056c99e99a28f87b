/*
 * Shows an icon button for an application card together with a MudMenu that has no activator of
 * its own, so the menu is opened and closed only when the parent changes ContextViewModel. A model
 * (Some) opens the menu and none closes it. Focus and blur on the button update the injected card
 * focus state and notify the parent through OnApplicationContextualFocusChange. Escape inside the
 * menu closes it, and FocusContextualMenu lets the parent move keyboard focus to the button.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Client.ViewModels;
using Client.Web.Component.Shared.Misc;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Home.Components
{
    public class ApplicationContextMenu : ComponentBase
    {
        private const string ContextualIconSvg =
            "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M6 10c-1.1 0-2 .9-2 2s.9 2 2 2 2-.9 2-2-.9-2-2-2zm12 0c-1.1 0-2 .9-2 2s.9 2 2 2 2-.9 2-2-.9-2-2-2zm-6 0c-1.1 0-2 .9-2 2s.9 2 2 2 2-.9 2-2-.9-2-2-2z\"/>";

        /// <summary>
        /// Callback to notify when the element associated with this contextual menu has become focused or un-focused.
        /// </summary>
        [Parameter]
        public EventCallback<bool> OnApplicationContextualFocusChange { get; set; }

        /// <summary>
        /// Callback that will be called when the contextual menu will be opened.
        /// </summary>
        [Parameter]
        public EventCallback<Action> OnContextualMenuOpen { get; set; }

        /// <summary>
        /// On-click callback to be called when the card containing this contextual menu is clicked.
        /// </summary>
        [Parameter]
        public Action? OnClick { get; set; }

        /// <summary>
        /// On-click callback to be called when this contextual menu is clicked.
        /// </summary>
        [Parameter]
        public Action? OnContextualClick { get; set; }

        /// <summary>
        /// Supplied by the parent; the ContextViewModel setter reads it so that it does not open a
        /// menu the parent already reports as open.
        /// </summary>
        [Parameter]
        public bool IsContextualMenuOpen { get; set; }

        /// <summary>
        /// Associate an HTML id to this component in order to know when it is focused or not.
        /// </summary>
        [Parameter]
        public int ApplicationCardId { get; set; }

        /// <summary>
        /// View model of the contextual menu.
        /// </summary>
        [Parameter]
        [EditorRequired]
        public IMaybe<ContextualMenuViewModel> ContextViewModel
        {
            get => _vm;
            set
            {
                // Setting a value equal to the current one, as judged by ValueEquals, does
                // nothing, so parent re-renders that pass the same model neither reopen nor close
                // the menu.
                if (_vm.ValueEquals(value))
                    return;

                // Going from a model to none closes the menu; _contextMenu stays null until the
                // first render captures it, so changes made before then only store the value.
                if (_vm.IsSome() && value.IsNone())
                    _contextMenu?.CloseMenuAsync();

                _vm = value;
                // A model that arrives while the parent reports the menu closed opens it in code,
                // because the menu has nothing a user can click to open it.
                if (_vm.IsSome() && !IsContextualMenuOpen)
                    _contextMenu?.OpenMenuAsync(EventArgs.Empty, false);
            }
        }

        [Inject] private IHomeViewCardFocusState CardFocusState { get; set; } = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "applicationCardItemContext");

            builder.OpenComponent<MudMenu>(2);
            builder.AddComponentParameter(3, "Color", Color.Inherit);
            builder.AddComponentParameter(4, "PopoverClass", "applicationCardContextMenu");
            // The empty activator leaves nothing clickable for the menu itself; the
            // ContextViewModel setter is the only thing that opens it.
            builder.AddAttribute(5, "ActivatorContent", (RenderFragment)(_ => { }));
            builder.AddAttribute(6, "ChildContent", (RenderFragment)RenderMenuContent);
            // This sequence number continues after the ones used in RenderMenuContent (7 to 15),
            // so every position in the render tree stays distinct when Blazor compares renders.
            builder.AddComponentReferenceCapture(16, reference => _contextMenu = (MudMenu)reference);
            builder.CloseComponent();

            builder.AddMarkupContent(17, "\r\n    ");

            builder.OpenComponent<MudIconButton>(18);
            builder.AddComponentParameter(19, "Icon", ContextualIconSvg);
            builder.AddComponentParameter(20, "aria-label", "contextual");
            builder.AddComponentParameter(21, "Color", Color.Inherit);
            builder.AddComponentParameter(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnContextualClick!));
            builder.AddComponentParameter(23, "id", ApplicationCardId);
            builder.AddComponentParameter(24, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, OnContextMenuFocus));
            builder.AddComponentParameter(25, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, OnContextMenuBlur));
            builder.AddComponentReferenceCapture(26, reference => _contextualMenu = (MudIconButton)reference);
            builder.CloseComponent();

            builder.CloseElement();
        }

        private void RenderMenuContent(RenderTreeBuilder menu)
        {
            // With no model the menu renders empty, which matches the state in which the setter
            // closes it.
            if (!ContextViewModel.TryGetValue(out var model))
                return;

            menu.OpenElement(7, "div");
            menu.AddAttribute(8, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleKeyUp));
            menu.AddAttribute(9, "class", "applicationContextMenuContainer");

            // The focus trap and the item list appear only when the model has at least one item;
            // an empty list leaves just the keyup container.
            if (model.MenuItems.Any())
            {
                menu.OpenComponent<MudFocusTrap>(10);
                menu.AddComponentParameter(11, "DefaultFocus", GetFocus());
                menu.AddAttribute(12, "ChildContent", (RenderFragment)(trap =>
                {
                    trap.OpenComponent<ApplicationContextMenuItems>(13);
                    trap.AddComponentParameter(14, "ContextualMenuViewModel", model);
                    trap.AddComponentParameter(15, "OnContextualMenuOpen", EventCallback.Factory.Create<Action>(this, OnContextualMenuOpen));
                    trap.CloseComponent();
                }));
                menu.CloseComponent();
            }

            menu.CloseElement();
        }

        private void HandleKeyUp(KeyboardEventArgs obj)
        {
            // Auto-repeated key events are ignored, so holding a key down acts only once.
            if (obj.Repeat)
                return;

            if (obj.Key == "Escape")
            {
                _contextMenu?.CloseMenuAsync();
            }
        }

        private IMaybe<ContextualMenuViewModel> _vm = Actually.No<ContextualMenuViewModel>();

        private MudIconButton? _contextualMenu;
        private MudMenu? _contextMenu;

        /// <summary>
        /// This runs during rendering, so each render of a non-empty menu also marks the contextual
        /// menu as open in the shared focus state.
        /// </summary>
        private DefaultFocus GetFocus()
        {
            CardFocusState.ContextualMenuOpen(true);
            return DefaultFocus.Element;
        }

        /// <summary>
        /// Does nothing before the first render has captured the button.
        /// </summary>
        public async Task FocusContextualMenu()
        {
            if (_contextualMenu is not null)
                await _contextualMenu.FocusAsync();
        }

        /// <summary>
        /// While the button has focus, the shared focus state holds the card's OnClick; the blur
        /// handler below clears it by passing null.
        /// </summary>
        private void OnContextMenuFocus()
        {
            CardFocusState.ChangeOnClick(OnClick);
            OnApplicationContextualFocusChange.InvokeAsync(true);
        }

        private void OnContextMenuBlur()
        {
            CardFocusState.ChangeOnClick(null);
            OnApplicationContextualFocusChange.InvokeAsync(false);
        }
    }
}
