/*
 * Shows the prompt, a calendar icon and a MudDatePicker from the custom picker namespace, bound to
 * the view model's nullable date. It adds a Clear action when empty values are allowed and an
 * error line after a rejected entry. Typed text the picker rejects sets an error flag and marks
 * the view model invalid, and an accepted date clears the flag and is written back. After the
 * first render, a JavaScript module watches the container named "userStepInlineContainer" and
 * calls OnUserStepContainerResize, so the picker shows one month at widths up to 1000 and two
 * above that. Dispose releases the JS instance, the .NET reference and the module, in that order.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Client.ViewModels.Controls;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Components.CustomDatePicker;
using Client.Web.Component.Shared.Misc;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

public class DatePickerControl : BaseControl<DatePickerViewModel>
{
    [Inject] private IJSRuntime Js { get; set; } = default!;

    /// <summary>
    /// Empty until the first render imports the module, and reset to empty by Dispose.
    /// </summary>
    private IMaybe<IJSObjectReference> _module = Actually.No<IJSObjectReference>();

    /// <summary>
    /// Filled by the reference capture in BuildRenderTree. OnKeyDown and Clear call it, so they
    /// rely on a render having already happened.
    /// </summary>
    private Components.CustomDatePicker.MudDatePicker _picker = null!;
    private IJSObjectReference? _instance;
    /// <summary>
    /// Handed to the JS instance so it can call OnUserStepContainerResize. It is disposed only
    /// after that instance is released.
    /// </summary>
    private DotNetObjectReference<DatePickerControl>? _currentComponentReference;

    /// <summary>
    /// Starts at two months. Only OnUserStepContainerResize changes it, and only between 1 and 2.
    /// </summary>
    private int _visibleMonths = 2;
    private readonly string _userStepContainerReference = "userStepInlineContainer";

    /// <summary>
    /// ChangeAdornmentIcon toggles this value instead of setting it, so it depends on the open and
    /// close events alternating.
    /// </summary>
    private bool _isDatePickerOpen;
    /// <summary>
    /// Set by a rejected entry and cleared by the next accepted date. It drives both the picker's
    /// Error state and the message below the picker.
    /// </summary>
    private bool _hasDateError;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if (TryGetViewModel(out var model))
        {
            __builder.OpenComponent<ControlPrompt>(0);
            __builder.AddComponentParameter(1, "Prompt", model.Prompt);
            __builder.CloseComponent();
            __builder.AddMarkupContent(2, "\r\n    ");
            __builder.OpenElement(3, "div");
            // The key handler sits on the wrapper div, so keys pressed anywhere inside it,
            // including the text field, reach OnKeyDown.
            __builder.AddAttribute(4, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));
            __builder.AddAttribute(5, "style", "position: relative;");
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "datePickerCalendarIcon");
            __builder.OpenComponent<IconComponent>(8);
            __builder.AddComponentParameter(9, "Icon", "date_calendar");
            __builder.AddComponentParameter(10, "Size", 24);
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(11, "\r\n        ");
            __builder.OpenComponent<Components.CustomDatePicker.MudDatePicker>(12);
            __builder.AddComponentParameter(13, "Date", model.Value);
            __builder.AddComponentParameter(14, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, OnDateChanged));
            __builder.AddComponentParameter(15, "InvalidDateEntered", EventCallback.Factory.Create<string>(this, OnInvalidDateEntered));
            __builder.AddComponentParameter(16, "DisplayMonths", _visibleMonths);
            __builder.AddComponentParameter(17, "PickerVariant", PickerVariant.Inline);
            __builder.AddComponentParameter(18, "AnchorOrigin", Origin.TopRight);
            __builder.AddComponentParameter(19, "TransformOrigin", Origin.TopRight);
            __builder.AddComponentParameter(20, "Margin", Margin.Dense);
            __builder.AddComponentParameter(21, "Variant", Variant.Outlined);
            __builder.AddComponentParameter(22, "AdornmentIcon", AdornmentIcon);
            __builder.AddComponentParameter(23, "Error", _hasDateError);
            __builder.AddComponentParameter(24, "AutoClose", true);
            __builder.AddComponentParameter(25, "ShowWeekNumbers", true);
            __builder.AddComponentParameter(26, "Editable", true);
            __builder.AddComponentParameter(27, "Class", "datePicker");
            // Both opening and closing flip the arrow icon, but only opening also reports focus to
            // the base control.
            __builder.AddComponentParameter(28, "PickerOpened", EventCallback.Factory.Create(this, () => ChangeAdornmentIcon(true)));
            __builder.AddComponentParameter(29, "PickerClosed", EventCallback.Factory.Create(this, () => ChangeAdornmentIcon(false)));
            __builder.AddComponentParameter(30, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, ControlFocused));
            __builder.AddAttribute(31, "PickerActions", (RenderFragment<MudPicker<DateTime?>>) (context =>
            {
                return __builder2 =>
                {
                    // The Clear button is offered only when the view model allows an empty value.
                    // Otherwise the actions slot renders nothing.
                    if (model.AllowEmpty)
                    {
                        __builder2.OpenComponent<MudButton>(32);
                        __builder2.AddComponentParameter(33, "Class", "mr-auto align-self-start");
                        __builder2.AddComponentParameter(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Clear()));
                        __builder2.AddAttribute(35, "ChildContent", (RenderFragment) (__builder3 =>
                        {
                            __builder3.AddContent(36, model.Strings?.Clear);
                        }));
                        __builder2.CloseComponent();
                    }
                };
            }));
            __builder.AddComponentReferenceCapture(37, __value => _picker = (Components.CustomDatePicker.MudDatePicker)__value);
            __builder.CloseComponent();
            if (_hasDateError)
            {
                __builder.OpenComponent<MudText>(38);
                __builder.AddComponentParameter(39, "Typo", Typo.button);
                __builder.AddComponentParameter(40, "Color", MudBlazor.Color.Error);
                __builder.AddComponentParameter(41, "Class", "mt-1 ml-1");
                __builder.AddAttribute(42, "ChildContent", (RenderFragment)(__builder2 =>
                {
                    // This fallback text is used when the view model has no strings object or no
                    // entry for invalid dates.
                    __builder2.AddContent(43, model.Strings?.InvalidDateFormat ?? "Invalid date format");
                }));
                __builder.CloseComponent();
            }

            __builder.CloseElement();
        }
    }

    /// <summary>
    /// Two SVG path fragments, chosen by the open state, so the adornment changes each time
    /// ChangeAdornmentIcon flips _isDatePickerOpen.
    /// </summary>
    private string AdornmentIcon => _isDatePickerOpen
        ? @"<path d=""M0 0h24v24H0z"" fill=""none""/><path d=""M7.41 15.41 12 10.83l4.59 4.58L18 14l-6-6-6 6z""/>"
        : @"<path d=""M0 0h24v24H0V0z"" fill=""none""/><path d=""M7.41 8.59 12 13.17l4.59-4.58L18 10l-6 6-6-6 1.41-1.41z""/>";

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // JS interop runs here, after the component has been rendered into the page, and the
            // import happens only once, on the first render.
            _module = await Js.ImportModule("./_content/Client.Web.Component.Shared/WindowResizeListener.js");

            // The .NET reference is created only when the module loaded. It is passed to the
            // module's initialize together with the container name and the callback's method name.
            if (_module.TryGetValue(out var module) && !string.IsNullOrEmpty(_userStepContainerReference))
            {
                _currentComponentReference = DotNetObjectReference.Create(this);
                _instance = await module.InvokeAsync<IJSObjectReference>(
                    "initialize",
                    _userStepContainerReference,
                    _currentComponentReference,
                    nameof(OnUserStepContainerResize));
            }
        }
    }

    /// <summary>
    /// This is called from JavaScript with the container size. Example: width 1200 while showing
    /// one month switches to two and re-renders, and width 800 while showing two switches to one.
    /// Repeated sizes on the same side of 1000 change nothing and cause no render.
    /// </summary>
    [JSInvokable]
    public void OnUserStepContainerResize(int width, int height)
    {
        if (width <= 1000 && _visibleMonths != 1)
        {
            _visibleMonths = 1;
            StateHasChanged();
        }
        else if (width > 1000 && _visibleMonths != 2)
        {
            _visibleMonths = 2;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Auto-repeated keydowns from a held key are ignored. The open and close tasks are started but
    /// not awaited.
    /// </summary>
    private async void OnKeyDown(KeyboardEventArgs args)
    {
        if (args.Repeat)
        {
            return;
        }

        switch (args.Key)
        {
            case "ArrowDown" when args.AltKey:
                _ = _picker.OpenAsync();
                break;
            case "Escape":
                _ = _picker.CloseAsync(true);
                break;
        }
    }

    /// <summary>
    /// An accepted date clears the error flag before the value is written to the view model, so the
    /// error line disappears on the next render.
    /// </summary>
    private void OnDateChanged(DateTime? date)
    {
        if (!TryGetViewModel(out var model))
        {
            return;
        }

        _hasDateError = false;
        model.Value = date;
    }

    /// <summary>
    /// The rejected text itself is not used. Only the error flag is set and the view model is
    /// marked invalid.
    /// </summary>
    private void OnInvalidDateEntered(string rawText)
    {
        if (!TryGetViewModel(out var model))
        {
            return;
        }

        _hasDateError = true;
        model.SetInvalid();
    }

    /// <summary>
    /// Clears the picker first, without awaiting it, and then clears the view model if one is
    /// present.
    /// </summary>
    private void Clear()
    {
        _ = _picker.ClearAsync(true);
        TryGetViewModel().IfSome(model => model.Clear());
    }

    /// <summary>
    /// The argument is true when the picker opens and false when it closes.
    /// </summary>
    private void ChangeAdornmentIcon(bool controlFocused)
    {
        if (controlFocused)
        {
            ControlFocused();
        }

        _isDatePickerOpen = !_isDatePickerOpen;
    }

    /// <summary>
    /// The JS instance is told to dispose and is released before the .NET reference it calls back
    /// into, and the module goes last.
    /// </summary>
    protected override async ValueTask Dispose(DatePickerViewModel model)
    {
        if (_instance is not null)
        {
            await _instance.InvokeVoidAsync("dispose");
            await _instance.DisposeAsync();
            _instance = null;
        }

        _currentComponentReference?.Dispose();
        _currentComponentReference = null;

        if (_module.TryGetValue(out var module))
        {
            await module.DisposeAsync();
        }

        _module = Actually.No<IJSObjectReference>();
    }
}
