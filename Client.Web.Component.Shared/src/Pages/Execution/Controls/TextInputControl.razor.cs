/*
 * Renders a view model's prompt followed by a MudBlazor text field, and keeps the field and the
 * TextInputViewModel in step in both directions. Typed text goes through OnValueChanged into the
 * model. Model property changes come back through OnPropertyChanged, which forces the field to
 * redraw or revalidate. Rendering is gated by _shouldRender, which each render turns off and only
 * model or input events turn back on. When a new view model arrives, _modelChanged lets the next
 * render take focus if the model asks for it.
 */
using Client.Core;
using Client.ViewModels.Controls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.ComponentModel;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

public class TextInputControl : BaseControl<TextInputViewModel>
{
    /// <summary>
    /// Cleared after every render in OnAfterRenderAsync. It is set again by value changes, property
    /// changes, Enter and a new view model, so only those cause a re-render.
    /// </summary>
    bool _shouldRender = true;
    /// <summary>
    /// Set by ViewModelChanged and cleared only by TakeFocus. If the model does not ask for focus,
    /// it stays set, so a later render can still take focus once the model's focus flags turn on.
    /// </summary>
    bool _modelChanged = false;
    /// <summary>
    /// Captured during rendering, so it is null before the first render; every use goes through ?.
    /// </summary>
    MudTextField<string>? _textControl;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (TryGetViewModel(out var model))
        {
            __builder.OpenComponent<global::Client.Web.Component.Shared.Pages.Execution.Controls.ControlPrompt>(0);
            __builder.AddComponentParameter(1, "Prompt", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(model.Prompt));
            __builder.CloseComponent();
            __builder.AddMarkupContent(2, "\r\n    ");
            __builder.OpenComponent<MudBlazor.MudTextField<string>>(3);
            __builder.AddComponentParameter(4, "id", model.ControlId);
            __builder.AddComponentParameter(5, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(model.Value));
            __builder.AddComponentParameter(6, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, OnValueChanged)));
            __builder.AddComponentParameter(7, "Class", "textInputControl");
            __builder.AddComponentParameter(8, "Immediate", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
            __builder.AddComponentParameter(9, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Variant>(MudBlazor.Variant.Outlined));
            // A multiline model starts at 3 lines and auto-grows up to 10. A single-line model
            // gets 1 line, MaxLines 0 and no AutoGrow.
            __builder.AddComponentParameter(10, "Lines", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(TextLines));
            __builder.AddComponentParameter(11, "MaxLines", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(GetMaxTextLines));
            __builder.AddComponentParameter(12, "AutoGrow", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(IsMultiLine));
            __builder.AddComponentParameter(13, "Margin", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Margin>(MudBlazor.Margin.Dense));
            __builder.AddComponentParameter(14, "InputType", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.InputType>(GetInputType()));
            // The validation result comes from the view model's HasError and ErrorText, not from
            // inspecting the text passed in.
            __builder.AddComponentParameter(15, "Validation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Func<System.String, System.String?>>(Error));
            __builder.AddComponentParameter(16, "OnKeyUp", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.KeyboardEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.KeyboardEventArgs>(this, OnKeyUp)));
            __builder.AddComponentParameter(17, "OnBlur", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.FocusEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(this, ControlBlurred)));
            __builder.AddComponentParameter(18, "onfocus", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(this, ControlFocused));
            __builder.AddComponentReferenceCapture(19, __value => {
                _textControl = (MudBlazor.MudTextField<string>)__value;
            }
            );
            __builder.CloseComponent();
        }
    }

        int TextLines => IsMultiLine ? 3 : 1;
        bool IsMultiLine => GetViewModel()?.IsMultiline ?? false;
        int GetMaxTextLines => IsMultiLine ? 10 : 0;

        /// <summary>
        /// The first matching flag wins in this order: email, password, numeric, URL. A numeric
        /// model still gets a plain text input. With no view model the result is Text.
        /// </summary>
        InputType GetInputType()
        {
            if (!TryGetViewModel(out var model))
            {
                return InputType.Text;
            }

            if (model.IsEmail)
            {
                return InputType.Email;
            }
            else if (model.IsPassword)
            {
                return InputType.Password;
            }
            else if (model.IsNumeric)
            {
                return InputType.Text;
            }
            else if (model.IsUrl)
            {
                return InputType.Url;
            }
            else
            {
                return InputType.Text;
            }
        }

        protected override bool ShouldRender()
        {
            return _shouldRender;
        }

        string? Error(string value)
        {
            return GetViewModel().HasError ? GetViewModel().ErrorText : null;
        }

        /// <summary>
        /// Focus is taken only on the first render after a view model change, and only if the model
        /// sets ShouldTakeFocus or ShouldControlRefocus.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (_modelChanged && TryGetViewModel(out var model))
            {
                if (model.ShouldTakeFocus || model.ShouldControlRefocus)
                {
                    await TakeFocus();
                }
            }

            // Turning rendering off here means the parent re-rendering alone will not redraw this
            // control until an event sets the flag again.
            _shouldRender = false;

            await base.OnAfterRenderAsync(firstRender);
        }

        void OnValueChanged(string newValue)
        {
            if (!TryGetViewModel(out var model))
            {
                return;
            }

            // With IsUppercase, typing "ab" stores "AB". The two then differ, so the check below
            // forces the field to redraw with "AB" instead of keeping the lowercase text.
            model.Value = model.IsUppercase ? newValue.ToUpper() : newValue;
            _shouldRender = true;

            // NOTE: A control might modify the value, e.g. a date time control might "format" the value setting HH (hours) to zero because the control itself is not entering hours
            //       When an control modifies the value like this an update is pushed to the MudTextField control it self to not show the old value indefinitely.
            if (newValue != model.Value)
            {
                _textControl?.ForceRender(true);
            }
        }

        /// <summary>
        /// Any property change re-enables rendering before the base handler runs.
        /// </summary>
        protected override void OnPropertyChanged(object? sender, PropertyChangedEventArgs eventArgs)
        {
            if (TryGetViewModel(out var model))
            {
                _shouldRender = true;

                if (eventArgs.PropertyName == nameof(TextInputViewModel.Value))
                {
                    // A Value set from outside the field would otherwise not appear in the
                    // MudTextField, so the field is forced to redraw.
                    _textControl?.ForceRender(true);
                }

                // The field asks Validation for the model's error only when it validates.
                if (eventArgs.PropertyName == nameof(TextInputViewModel.ErrorText))
                {
                    _textControl?.Validate();
                }
            }

            base.OnPropertyChanged(sender, eventArgs);
        }

        void OnKeyUp(KeyboardEventArgs eventArgs)
        {
            // Multiline fields ignore Enter here, so only a single-line field completes the model
            // on Enter. The key name is matched case-insensitively.
            if (TryGetViewModel(out var model) && !model.IsMultiline)
            {
                if (!string.IsNullOrEmpty(eventArgs.Key))
                {
                    if (eventArgs.Key.Equals("Enter", StringComparison.OrdinalIgnoreCase))
                    {
                        _shouldRender = true;
                        model.Complete();
                    }
                }
            }
        }

        protected override void ViewModelChanged(TextInputViewModel model)
        {
            _modelChanged = true;
            _shouldRender = true;
        }

        /// <summary>
        /// Scrolls before focusing, then clears _modelChanged so the same view model does not steal
        /// focus again on later renders.
        /// </summary>
        protected override async ValueTask TakeFocus()
        {
            await ScrollToControlAsync();
            await FocusControlAsync();

            _modelChanged = false;
        }
    }
