/*
 * Renders the view model's buttons as a row of MudButtons. Each button gets an id built from the
 * control id and its position, a filled or outlined variant depending on whether it is the
 * default, and inline colours taken from its theme colour. A click passes the button's index to
 * the view model. OnInitializedAsync reads once whether a dark theme is active, and that choice
 * then drops the border and text colour on non-default buttons. ViewModelChanged sets a flag, and
 * the next OnAfterRenderAsync may then call TakeFocus, which scrolls to and focuses a default
 * button and clears the flag.
 */
using Client.Web.Component.Shared.Misc;
using Client.ViewModels.Controls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Shared;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Services;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

public class CombinedUserStepButtons : BaseControl<CombinedUserStepButtonsViewModel>
{
    /// <summary>
    /// Set by ViewModelChanged and cleared at the end of TakeFocus. While it stays true, every
    /// render checks ShouldControlRefocus again.
    /// </summary>
    private bool _modelChanged;
    /// <summary>
    /// Read once in OnInitializedAsync. When true, non-default buttons get no border colour and no
    /// text colour.
    /// </summary>
    private bool _hasDarkDataTheme;

    [Inject]
    private IThemeManager ThemeManager { get; set; } = default!;

    [Inject]
    private ThemeScriptHelper ThemeScriptHelper { get; set; } = default!;

    [Inject]
    private IColorHelper ColorHelper { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (TryGetViewModel(out var model) && model.Buttons is not null)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "user-step-buttons");
            // Each button is paired with its position, so the id, the styling lookups and Click
            // all refer to the same index. The id format must stay in step with the strings that
            // TakeFocus builds.
            foreach (var buttonAndIndex in model.Buttons.Select((button, index) => (button, index)))
            {
                __builder.OpenComponent<MudButton>(2);
                __builder.AddComponentParameter(3, "id", UserStepButtonId(model.ControlId, buttonAndIndex.index));
                __builder.AddComponentParameter(4, "Variant", ButtonVariant(model, buttonAndIndex.index));
                __builder.AddComponentParameter(5, "Disabled", IsDisabled(buttonAndIndex.button));
                __builder.AddComponentParameter(6, "Class", ButtonClass(model, buttonAndIndex.button, buttonAndIndex.index));
                __builder.AddComponentParameter(7, "Style", ButtonColorStyling(model, buttonAndIndex.button, buttonAndIndex.index));
                // The button's position, not the item, is passed to model.Click. The handler is
                // wrapped by BlazorEventUtil.AsNonRenderingEventHandler before it is bound.
                __builder.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, BlazorEventUtil.AsNonRenderingEventHandler(() => model.Click(buttonAndIndex.index))));
                __builder.AddAttribute(9, "ChildContent", (RenderFragment)(__builder2 =>
                {
                    __builder2.AddContent(10, buttonAndIndex.button.Text());
                }));
                __builder.CloseComponent();
            }

            __builder.CloseElement();
        }
    }

    /// <summary>
    /// Example: control id G and index 2 give "G-user-step-button-2". TakeFocus builds the same
    /// string by hand.
    /// </summary>
    private string UserStepButtonId(Guid controlId, int index)
    {
        return $"{controlId}-user-step-button-{index}";
    }

    private bool IsDisabled(UserStepButtonItem button)
    {
        return !button.IsEnabled();
    }

    protected override async Task OnInitializedAsync()
    {
        _hasDarkDataTheme = await ThemeScriptHelper.HasDarkTheme();
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Focus only moves after a view model change and only when the view model asks for refocus.
    /// Other renders leave focus where it is.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (_modelChanged && TryGetViewModel(out var model))
        {
            if (model.ShouldControlRefocus)
            {
                await TakeFocus();
            }
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    private Variant ButtonVariant(CombinedUserStepButtonsViewModel model, int index)
    {
        return model.Buttons[index].IsDefault() ? Variant.Filled : Variant.Outlined;
    }

    /// <summary>
    /// Disabled buttons get only the text colour, with no background or border. An enabled default
    /// button yields "background-color: c;color: k;", where k is the contrast colour for c.
    /// </summary>
    private string ButtonColorStyling(
        CombinedUserStepButtonsViewModel model,
        UserStepButtonItem button,
        int index)
    {
        return
            (button.IsEnabled() ? BackgroundOrBorderStyling(model, index) : string.Empty)
            + TextColorStyling(model, index);
    }

    /// <summary>
    /// A default button is filled with its theme colour. A non-default button gets a border in that
    /// colour only when no dark theme is active, and otherwise nothing.
    /// </summary>
    private string BackgroundOrBorderStyling(CombinedUserStepButtonsViewModel model, int index)
    {
        return model.Buttons[index].IsDefault()
            ? $"background-color: {model.Buttons[index].ThemeColorCodeForButton().ToWebColor()};"
            : (!_hasDarkDataTheme ? $"border-color: {model.Buttons[index].ThemeColorCodeForButton().ToWebColor()};" : string.Empty);
    }

    /// <summary>
    /// Default buttons get only the base class, whether they are enabled or not. Non-default
    /// buttons are split into the outlined class and the disabled class by IsEnabled.
    /// </summary>
    private static string ButtonClass(CombinedUserStepButtonsViewModel model, UserStepButtonItem button, int index)
    {
        return model.Buttons[index].IsDefault()
            ? "user-step-button"
            : button.IsEnabled()
                ? "user-step-button user-step-button-outlined"
                : "user-step-button user-step-button-disabled";
    }

    /// <summary>
    /// A default button's text colour comes from ColorHelper as a contrast to its theme colour. An
    /// outlined button uses the theme colour itself, which is omitted under a dark theme.
    /// </summary>
    private string TextColorStyling(CombinedUserStepButtonsViewModel model, int index)
    {
        return model.Buttons[index].IsDefault()
            ? $"color: {ColorHelper.GetContrastRgbColor(model.Buttons[index].ThemeColorCodeForButton().ToWebColor())};"
            : (!_hasDarkDataTheme ? $"color: {model.Buttons[index].ThemeColorCodeForButton().ToWebColor()};" : string.Empty);
    }

    protected override void ViewModelChanged(CombinedUserStepButtonsViewModel model)
    {
        _modelChanged = true;
    }

    /// <summary>
    /// The focus target is the first button if it is the default. Otherwise it is the first default
    /// button among the rest, and index 0 if no button is the default.
    /// </summary>
    protected override async ValueTask TakeFocus()
    {
        if (TryGetViewModel(out var model) && model.Buttons is not null)
        {
            var defaultButton = model.Buttons.FirstOrDefault();
            if (defaultButton is null)
            {
                return;
            }

            if (defaultButton.IsDefault())
            {
                await ScrollToControlAsync($"{model.ControlId}-user-step-button-0");
                await FocusControlAsync($"{model.ControlId}-user-step-button-0");
            }
            else
            {
                var buttonIndex = 0;
                // Skip(1) shifts each index down by one, which is why 1 is added back. For buttons
                // [plain, plain, default], i is 1 and buttonIndex becomes 2.
                foreach (var buttonAndIndex in model.Buttons.Skip(1).Select((x, i) => (x, i)))
                {
                    if (buttonAndIndex.x.IsDefault())
                    {
                        buttonIndex = buttonAndIndex.i + 1;
                        break;
                    }
                }
                await ScrollToControlAsync($"{model.ControlId}-user-step-button-{buttonIndex}");
                await FocusControlAsync($"{model.ControlId}-user-step-button-{buttonIndex}");
            }
        }

        // Clearing the flag stops OnAfterRenderAsync from calling TakeFocus again until
        // ViewModelChanged sets it.
        _modelChanged = false;
    }
}
