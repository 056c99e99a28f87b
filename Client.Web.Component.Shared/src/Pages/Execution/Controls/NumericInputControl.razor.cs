/*
 * Renders a numeric input as a text field bound to NumericViewModel.Value, takes its validation
 * message from the view model, and completes the step when Enter is pressed. Rendering is gated by
 * _shouldRender: OnAfterRenderAsync turns it off after each render, and a property change or a new
 * view model turns it back on. After a new view model arrives, the control scrolls into view and
 * takes focus once the model asks for it.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Client.ViewModels.Controls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Execution.Controls
{
    public class NumericInputControl : BaseControl<NumericViewModel>
    {
        private bool _modelChanged;
        /// <summary>
        /// Starts as true so the first render happens.
        /// </summary>
        private bool _shouldRender = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            if (!TryGetViewModel(out var model)) {
                return;
            }
            builder.OpenComponent<ControlPrompt>(0);
            builder.AddComponentParameter(1, "Prompt", model.Prompt);
            builder.CloseComponent();
            builder.OpenComponent<MudTextField<string>>(2);
            builder.AddComponentParameter(3, "id", model.ControlId.ToString());
            builder.AddComponentParameter(4, "Immediate", true);
            builder.AddComponentParameter(5, "Variant", Variant.Outlined);
            builder.AddComponentParameter(6, "Margin", Margin.Dense);
            builder.AddComponentParameter(7, "Class", "numericInputControl");
            builder.AddComponentParameter(8, "Validation", new Func<string, string?>(Error));
            builder.AddComponentParameter(9, "OnKeyUp", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyUp));
            builder.AddComponentParameter(10, "OnBlur", EventCallback.Factory.Create<FocusEventArgs>(this, ControlBlurred));
            builder.AddComponentParameter(11, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, ControlFocused));
            builder.AddComponentParameter(12, "Value", model.Value);
            // Because Immediate is true, each keystroke writes the text straight into model.Value.
            builder.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<string>(this, value => model.Value = value));
            builder.CloseComponent();
        }

        /// <summary>
        /// The value passed in is ignored; the message depends only on the view model's HasError
        /// and ErrorText, and null means valid.
        /// </summary>
        private string? Error(string? value) {
            if (!GetViewModel().HasError) {
                return null;
            }
            return GetViewModel().ErrorText;
        }
        
        protected override bool ShouldRender() {
            return _shouldRender;
        }

        protected override async Task OnAfterRenderAsync(bool firstRender) {
            if (_modelChanged && TryGetViewModel(out var model)) {
                if (model.ShouldTakeFocus || model.ShouldControlRefocus) {
                    await TakeFocus();
                }
            }
            // Cleared after every render, including the first, so further renders wait for a model
            // notification.
            _shouldRender = false;
            await base.OnAfterRenderAsync(firstRender);
        }

        protected override void OnPropertyChanged(object? sender, PropertyChangedEventArgs e) {
            if (TryGetViewModel(out _)) {
                // Any property change re-enables rendering, whatever its name.
                _shouldRender = true;
            }
            base.OnPropertyChanged(sender, e);
        }

        protected override async ValueTask TakeFocus() {
            await ScrollToControlAsync();
            await FocusControlAsync();
            _modelChanged = false;
        }

        protected override void ViewModelChanged(NumericViewModel model) {
            // Both flags are set: one so that focus can be taken after the next render, and one so
            // that the new model is drawn.
            _modelChanged = true;
            _shouldRender = true;
        }


        private void OnKeyUp(KeyboardEventArgs eventArgs) {
            // The key name is compared without regard to case.
            if (eventArgs.Key.Equals("Enter", StringComparison.OrdinalIgnoreCase)) {
                
                if (TryGetViewModel(out var model)) {
                    model.Complete();
                } 
            }
        }
    }
}
