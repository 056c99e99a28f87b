/*
 * Renders a prompt and a CustomTimePicker, with an icon, action buttons and an error caption, for
 * a TimePickerViewModel whose Value is a nullable DateTime. ViewModelChanged seeds the local _time
 * from Value. The picker's TimeChanged and InvalidTimeEntered callbacks write back into the model
 * and set or clear _hasTimeError. Opening and closing the picker are reported to
 * OpenPickerService; because the component implements IClosablePicker, the service can close it
 * through ClosePickerAsync. Disposal reports it closed. Keyboard shortcuts on the wrapping div and
 * the picker's Clear, Cancel and OK buttons drive the picker through the captured _picker
 * reference.
 */
using Client.Core;
using Client.ViewModels.Controls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;
using Client.Web.Component.Shared.Helpers.TimeFormat;
using Client.Web.Component.Shared.Services;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Composition;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

public class TimePickerControl : BaseControl<TimePickerViewModel>, IClosablePicker
{
        [Inject] OpenPickerService OpenPickerService { get; set; } = null!;

        /// <summary>
        /// Mask, format and the AM/PM flag are read from TimePickerFormatHelper once per component
        /// instance and passed to the picker on every render.
        /// </summary>
        readonly IMask _timePatternMask = TimePickerFormatHelper.GetMudBlazorMask();
        readonly string _timeFormat = TimePickerFormatHelper.TimeFormat;
        readonly bool _isAmPm = TimePickerFormatHelper.IsAmPm;
        CustomTimePicker? _picker;
        /// <summary>
        /// The time shown by the picker; null means empty. It may hold whole days as well as a time
        /// of day, depending on where it was last set.
        /// </summary>
        TimeSpan? _time;
        /// <summary>
        /// Set by invalid typed text and cleared by the next valid time. It drives both the
        /// picker's Error parameter and the caption below it.
        /// </summary>
        bool _hasTimeError;
        /// <summary>
        /// Updated on picker open and close, and only used to choose the adornment icon.
        /// </summary>
        bool _isTimePickerOpen;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (TryGetViewModel(out var model))
            {
                __builder.OpenComponent<global::Client.Web.Component.Shared.Pages.Execution.Controls.ControlPrompt>(0);
                __builder.AddComponentParameter(1, "Prompt", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(model.Prompt));
                __builder.CloseComponent();
                __builder.AddMarkupContent(2, "\r\n    ");
                __builder.OpenElement(3, "div");
                __builder.AddAttribute(4, "style", "position: relative");
                // Placed on the wrapper div so key presses from the picker's input inside it reach
                // OnKeyDown.
                __builder.AddAttribute(5, "onkeydown", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.KeyboardEventArgs>(this, OnKeyDown));
                __builder.OpenElement(6, "div");
                __builder.AddAttribute(7, "class", "datePickerCalendarIcon");
                __builder.OpenComponent<global::MudBlazor.MudIcon>(8);
                __builder.AddComponentParameter(9, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M11.99 2C6.47 2 2 6.48 2 12s4.47 10 9.99 10C17.52 22 22 17.52 22 12S17.52 2 11.99 2zM12 20c-4.42 0-8-3.58-8-8s3.58-8 8-8 8 3.58 8 8-3.58 8-8 8z\"/><path d=\"M12.5 7H11v6l5.25 3.15.75-1.23-4.5-2.67z\"/>");
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.AddMarkupContent(10, "\r\n        ");
                __builder.OpenComponent<global::Client.Web.Component.Shared.Components.CustomTimePicker>(11);
                __builder.AddComponentParameter(12, "Mask", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.IMask>(_timePatternMask));
                __builder.AddComponentParameter(13, "TimeFormat", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_timeFormat));
                __builder.AddComponentParameter(14, "AmPm", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(_isAmPm));
                __builder.AddComponentParameter(15, "Culture", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Globalization.CultureInfo>(System.Globalization.CultureInfo.CurrentUICulture));
                __builder.AddComponentParameter(16, "PickerVariant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.PickerVariant>(MudBlazor.PickerVariant.Inline));
                __builder.AddComponentParameter(17, "AnchorOrigin", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Origin>(MudBlazor.Origin.TopRight));
                __builder.AddComponentParameter(18, "TransformOrigin", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Origin>(MudBlazor.Origin.TopRight));
                __builder.AddComponentParameter(19, "Margin", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Margin>(MudBlazor.Margin.Dense));
                __builder.AddComponentParameter(20, "Variant", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Variant>(MudBlazor.Variant.Outlined));
                __builder.AddComponentParameter(21, "AdornmentIcon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(AdornmentIcon));
                __builder.AddComponentParameter(22, "Error", _hasTimeError);
                __builder.AddComponentParameter(23, "Editable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                __builder.AddComponentParameter(24, "ImmediateText", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                __builder.AddComponentParameter(25, "AutoClose", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                __builder.AddComponentParameter(26, "Class", "timePicker");
                __builder.AddComponentParameter(27, "TimeChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Nullable<System.TimeSpan>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<System.TimeSpan>>(this, OnTimeChanged)));
                __builder.AddComponentParameter(28, "InvalidTimeEntered", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, OnInvalidTimeEntered)));
                __builder.AddComponentParameter(29, "PickerOpened", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => ChangeAdornmentIcon(true))));
                __builder.AddComponentParameter(30, "PickerClosed", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => ChangeAdornmentIcon(false))));
                __builder.AddComponentParameter(31, "Time", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Nullable<System.TimeSpan>>(_time));
                __builder.AddComponentParameter(32, "onfocus", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(this, ControlFocused));
                // Builds the picker's action row. A Clear button appears only when the model
                // allows empty values. Cancel and OK are always shown. If model.Strings is null,
                // the button labels render empty.
                __builder.AddAttribute(33, "PickerActions", (Microsoft.AspNetCore.Components.RenderFragment<MudBlazor.MudPicker<System.Nullable<System.TimeSpan>>>)((context) => (__builder2) => {
                    if (model.AllowEmpty)
                    {
                        __builder2.OpenComponent<global::MudBlazor.MudButton>(34);
                        __builder2.AddComponentParameter(35, "Class", "mr-auto align-self-start");
                        __builder2.AddComponentParameter(36, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Clear)));
                        __builder2.AddAttribute(37, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.AddContent(38, model.Strings?.Clear);
                        }
                        ));
                        __builder2.CloseComponent();
                    }
                    __builder2.OpenComponent<global::MudBlazor.MudButton>(39);
                    __builder2.AddComponentParameter(40, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnPickerClose)));
                    __builder2.AddAttribute(41, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.AddContent(42, model.Strings?.Cancel);
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(43, "\r\n                ");
                    __builder2.OpenComponent<global::MudBlazor.MudButton>(44);
                    __builder2.AddComponentParameter(45, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(MudBlazor.Color.Primary));
                    __builder2.AddComponentParameter(46, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Save)));
                    __builder2.AddAttribute(47, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.AddContent(48, model.Strings?.OK);
                    }
                    ));
                    __builder2.CloseComponent();
                }
                ));
                __builder.AddComponentReferenceCapture(49, __value => {
                    _picker = (Client.Web.Component.Shared.Components.CustomTimePicker)__value;
                }
                );
                __builder.CloseComponent();
                // The caption text comes from the model's strings, not from the raw text that
                // failed to parse.
                if (_hasTimeError)
                {
                    __builder.OpenComponent<global::MudBlazor.MudText>(50);
                    __builder.AddComponentParameter(51, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(MudBlazor.Typo.caption));
                    __builder.AddComponentParameter(52, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(MudBlazor.Color.Error));
                    __builder.AddComponentParameter(53, "Class", "mt-1 ml-1");
                    __builder.AddAttribute(54, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                        __builder2.AddContent(55, model.Strings?.InvalidTimeInputText);
                    }
                    ));
                    __builder.CloseComponent();
                }
                __builder.CloseElement();
            }
        }

        /// <summary>
        /// Returns one of two SVG icons depending on whether the picker is currently open.
        /// </summary>
        string? AdornmentIcon =>
            _isTimePickerOpen
                ? "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M7.41 15.41 12 10.83l4.59 4.58L18 14l-6-6-6 6z\"/>"
                : "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M7.41 8.59 12 13.17l4.59-4.58L18 10l-6 6-6-6 1.41-1.41z\"/>";

        protected override void ViewModelChanged(TimePickerViewModel model)
        {
            // With AllowEmpty, a null Value leaves the picker empty. Otherwise a null Value shows
            // the current time. The TimeSpan is built from all of the DateTime's ticks, so it
            // includes days counted from DateTime's first day as well as the time of day.
            _time = model.AllowEmpty
                ? (model.Value is DateTime value ? new TimeSpan(value.Ticks) : default(TimeSpan?))
                : new TimeSpan((model.Value ?? DateTime.Now).Ticks);
        }
        /// <summary>
        /// On open, marks the control focused and awaits the service before the flag changes. On
        /// close, only the service is told. The icon changes only after this returns.
        /// </summary>
        private async Task ChangeAdornmentIcon(bool opened)
        {
            if (opened)
            {
                ControlFocused();
                await OpenPickerService.PickerOpenedAsync(this);
            }
            else
            {
                OpenPickerService.PickerClosed(this);
            }
            _isTimePickerOpen = opened;
        }

        /// <summary>
        /// Lets OpenPickerService close this picker. With no picker captured yet, it completes at
        /// once.
        /// </summary>
        public ValueTask ClosePickerAsync()
        {
            if (_picker is not null)
            {
                return new ValueTask(_picker.CloseAsync(false));
            }

            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Starts the close without awaiting it, using the same false argument as ClosePickerAsync.
        /// </summary>
        void OnPickerClose()
        {
            _picker?.CloseAsync(false);
        }

        void OnTimeChanged(TimeSpan? time)
        {
            _time = time;
            _hasTimeError = false;

            if(TryGetViewModel(out var model))
            {
                // Keeps the date of the current Value, or DateTime's first day when Value is null,
                // and adds only the time of day. For example, a picked time of 1 day 02:00 adds
                // just 02:00, because of the modulo by TicksPerDay. A null time clears Value.
                model.Value = _time.HasValue ? (model.Value?.Date ?? DateTime.MinValue).AddTicks(_time.Value.Ticks % TimeSpan.TicksPerDay) : null;
            }
        }

        void OnInvalidTimeEntered(string rawText)
        {
            _hasTimeError = true;

            if(TryGetViewModel(out var model))
            {
                // The model is told the input is invalid, but its Value keeps whatever it last
                // held.
                model.SetInvalid();
            }
        }

        private async void OnKeyDown(KeyboardEventArgs args)
        {
            // Held-down keys are ignored, so the picker toggles or closes at most once per key
            // press.
            if (_picker is null || args.Repeat)
            {
                return;
            }

            switch (args.Key)
            {
                // Alt+ArrowDown toggles the picker open or closed, and Escape closes it. Other
                // keys pass through untouched.
                case "ArrowDown" when args.AltKey:
                    await _picker.ToggleOpenAsync();
                    break;
                case "Escape":
                    await _picker.CloseAsync(true);
                    break;
            }
        }

        /// <summary>
        /// Starts clearing the picker without awaiting it, then clears the model if one is present.
        /// </summary>
        void Clear()
        {
            _picker?.ClearAsync(true);

            TryGetViewModel().IfSome(model =>
            {
                model.Clear();
            });
        }

        /// <summary>
        /// Starts closing the picker without awaiting it. If _time is null, Value is left
        /// unchanged.
        /// </summary>
        void Save()
        {
            _picker?.CloseAsync(true);

            if (_time.HasValue)
            {
                TryGetViewModel().IfSome(model =>
                {
                    // If _time still holds the full ticks seeded in ViewModelChanged, this
                    // restores that same DateTime. After a time of day came from the picker, it
                    // yields that time on DateTime's first day.
                    model.Value = new DateTime(_time.Value.Ticks);
                });
            }
        }

        protected override ValueTask Dispose(TimePickerViewModel model)
        {
            // Unregisters from the service before the base disposal, so the service is not left
            // holding a disposed picker.
            OpenPickerService.PickerClosed(this);
            return base.Dispose(model);
        }
    }
