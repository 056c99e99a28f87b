/*
 * Renders a searchable dropdown bound to MenuSelectionViewModel. The chosen item is kept in
 * _selectedValue, which is recomputed when a new view model arrives or when Values or
 * SelectedIndex change. Picking an item sets the model's index and completes the step, and
 * pressing Enter also completes it. After a new view model arrives, the first render in which the
 * model asks for focus or refocus scrolls to the control and focuses it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Client.ViewModels;
using Client.ViewModels.Controls;
using Client.Web.Component.Shared.Components.CustomMenuSelection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Execution.Controls
{
    public class MenuSelectionControl : BaseControl<MenuSelectionViewModel>
    {
        /// <summary>
        /// The item passed to the dropdown as Value; it is null when the model has no valid
        /// selection.
        /// </summary>
        private MenuSelectionItemElement? _selectedValue;
        /// <summary>
        /// Set by ViewModelChanged and cleared only in TakeFocus, so every render checks for a
        /// focus request until the focus has been taken.
        /// </summary>
        private bool _modelChanged = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            if (!TryGetViewModel(out var model)) {
                return;
            }
            builder.OpenComponent<ControlPrompt>(0);
            builder.AddComponentParameter(1, "Prompt", model.Prompt);
            builder.CloseComponent();
            builder.OpenComponent<MenuSelection<MenuSelectionItemElement>>(2);
            builder.AddComponentParameter(3, "id", model.ControlId.ToString());
            builder.AddComponentParameter(4, "Value", _selectedValue);
            // The lambda captures the model from this render, so each search uses the model that
            // was current when the tree was built.
            builder.AddComponentParameter(5, "SearchFunc", new Func<string, bool, Task<IEnumerable<MenuSelectionItemElement>>>((value, firstSearch) => Filter(model, value, firstSearch)));
            builder.AddComponentParameter(6, "Variant", Variant.Outlined);
            builder.AddComponentParameter(7, "ToStringFunc", new Func<MenuSelectionItemElement, string>(e => string.IsNullOrWhiteSpace(e?.Text) ? "\u200B" : e.Text));
            builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<MenuSelectionItemElement>(this, element => MenuValueChanged(model, element)));
            builder.AddComponentParameter(9, "MaxItems", (int?)null);
            builder.AddComponentParameter(10, "Dense", true);
            builder.AddComponentParameter(11, "Margin", Margin.Dense);
            builder.AddComponentParameter(12, "SelectValueOnTab", true);
            builder.AddComponentParameter(13, "Class", "menuSelection");
            builder.AddComponentParameter(14, "PopoverClass", "menuSelectionPopover");
            builder.AddComponentParameter(15, "PopOverStyle", "margin-top: 4px;");
            builder.AddComponentParameter(16, "OnInputFocused", EventCallback.Factory.Create(this, ControlFocused));
            builder.AddComponentParameter(17, "OnBlur", EventCallback.Factory.Create<FocusEventArgs>(this, ControlBlurred));
            builder.AddComponentParameter(18, "OnEnterKeyClicked", EventCallback.Factory.Create(this, OnEnterClicked));
            builder.CloseComponent();
        }

        protected override void ViewModelChanged(MenuSelectionViewModel model) {
            _modelChanged = true;
            UpdateSelectedValue(model);
        }

        protected override void OnPropertyChanged(object? sender, PropertyChangedEventArgs e) {
            // Only changes to these two properties can alter the selected item; every change still
            // reaches the base handler.
            if (TryGetViewModel(out var model) && e.PropertyName is nameof(MenuSelectionViewModel.Values) or nameof(MenuSelectionViewModel.SelectedIndex)) {
                UpdateSelectedValue(model);
            }
            base.OnPropertyChanged(sender, e);
        }

        private void UpdateSelectedValue(MenuSelectionViewModel? model) {
            // For example, with HasValidSelection true and SelectedIndex 2, the selected item is
            // Values[2]; a null model or null Values gives null.
            _selectedValue = model != null && model.HasValidSelection && model.Values != null
                ? model.Values[model.SelectedIndex]
                : null;
        }

        protected override async Task OnAfterRenderAsync(bool firstRender) {
            if (_modelChanged && TryGetViewModel(out var model)) {
                if (model.ShouldTakeFocus || model.ShouldControlRefocus) {
                    await TakeFocus();
                }
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        protected override async ValueTask TakeFocus() {
            await ScrollToControlAsync();
            await FocusControlAsync();
            // Clearing the flag stops later renders from pulling focus back to this control.
            _modelChanged = false;
        }

        private void OnEnterClicked() {
            TryGetViewModel().IfSome(m => m.Complete());
        }

        private Task<IEnumerable<MenuSelectionItemElement>> Filter(MenuSelectionViewModel model, string value, bool firstSearch) {
            // A model with no values yields an empty list instead of failing.
            if (model.Values == null)
            {
                return Task.FromResult(Enumerable.Empty<MenuSelectionItemElement>());
            }
            // An empty query or the first search returns the whole list.
            if (string.IsNullOrEmpty(value) || firstSearch)
            {
                return Task.FromResult(model.Values.AsEnumerable());
            }
            // Otherwise the filter is a case-insensitive substring match, so "ab" matches both
            // "Cable" and "ABC". Items with null Text are left out.
            return Task.FromResult(model.Values.Where(e => e.Text?.Contains(value, System.StringComparison.InvariantCultureIgnoreCase) == true));
        }

        private void MenuValueChanged(MenuSelectionViewModel model, MenuSelectionItemElement element)
        {
            // The local value is updated at once, so the next render shows the pick before any
            // property-change notification arrives.
            _selectedValue = element;
            // Selection uses the element's own Index, not its position in the filtered results.
            model.SelectIndex(element.Index);
            model.Complete();
        }
    }
}
