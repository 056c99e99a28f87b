/*
 * Builds a card that lists keyboard shortcuts grouped into categories, with every heading,
 * description and key label taken from localized strings, and writes the render tree by hand
 * instead of using markup. OnInitializedAsync fills _categories once from CreateCategories.
 * BuildRenderTree nests a grid, an item, a paper and the card, and RenderCard, RenderCategories,
 * RenderShortcuts and RenderButton then walk the data from categories to shortcuts to buttons. The
 * card is shown only while _mobile is false. After the first render, OnAfterRenderAsync
 * initializes the device service, asks whether the device is mobile and re-renders, which hides
 * the card on mobile.
 */
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.EnvironmentInfo;

namespace Client.Web.Component.Shared.Pages.Home;

/// <summary>
/// Displays the keyboard shortcuts available in the application.
/// </summary>
public class KeyboardShortcutsView : ComponentBase
{
    /// <summary>
    /// Starts as an empty array rather than null so RenderCategories can loop safely before
    /// filling. OnInitializedAsync replaces it synchronously, before the first render.
    /// </summary>
    private IReadOnlyList<Category> _categories = Array.Empty<Category>();

    /// <summary>
    /// Injected service responsible for device service interactions.
    /// </summary>
    [Inject] CheckDeviceService DeviceService { get; set; } = null!;

    [Inject] IJSRuntime Js { get; set; } = null!;

    /// <summary>
    /// Its Strings supply the title, the category names, the shortcut descriptions and the key
    /// labels. RenderButton also compares against its OrLowerCase value to spot separator entries.
    /// </summary>
    [Inject]
    private SingleTranslationResolver<IKeyboardShortcutsViewStrings> KeyboardShortcutsViewStrings { get; set; } = null!;

    /// <summary>
    /// Defaults to false, so the first render shows the card. FindResponsiveness sets it once after
    /// that render, and when it is true BuildRenderTree produces an empty grid.
    /// </summary>
    private bool _mobile;

    /// <summary>
    /// The sequence numbers are fixed literals so Blazor's diff can match frames to the same source
    /// positions from one render to the next. When adding frames, use new constant numbers rather
    /// than computed ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.OpenComponent<MudGrid>(1);
        builder.AddComponentParameter(2, "Spacing", 0);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(gridContent =>
        {
            // On mobile only the outer div and an empty MudGrid are rendered, so the whole card
            // disappears without the component being removed.
            if (!_mobile)
            {
                gridContent.OpenComponent<MudItem>(4);
                // A value of 12 at the xs, sm and md breakpoints makes the single item span the
                // full grid width at every size.
                gridContent.AddComponentParameter(5, "xs", 12);
                gridContent.AddComponentParameter(6, "sm", 12);
                gridContent.AddComponentParameter(7, "md", 12);
                gridContent.AddAttribute(8, "ChildContent", (RenderFragment)(itemContent =>
                {
                    itemContent.OpenComponent<MudPaper>(9);
                    itemContent.AddComponentParameter(10, "Elevation", 0);
                    itemContent.AddComponentParameter(11, "Class", "mud-height-full");
                    // RenderCard is passed as a delegate, so it runs when MudPaper renders its
                    // child content, not at this point.
                    itemContent.AddAttribute(12, "ChildContent", new RenderFragment(RenderCard));
                    itemContent.CloseComponent();
                }));
                gridContent.CloseComponent();
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Emits the header with the localized title, followed by a content section whose body is
    /// produced by RenderCategories.
    /// </summary>
    private void RenderCard(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCardHeader>(13);
        builder.AddComponentParameter(14, "Style", "padding: 0;");
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(headerContent =>
        {
            headerContent.OpenComponent<MudText>(16);
            headerContent.AddComponentParameter(17, "Typo", Typo.h6);
            headerContent.AddComponentParameter(18, "Style", "white-space: normal;");
            headerContent.AddAttribute(19, "ChildContent", (RenderFragment)(textContent =>
                textContent.AddContent(20, KeyboardShortcutsViewStrings.Strings.KeyboardShortcuts)));
            headerContent.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudCardContent>(22);
        builder.AddComponentParameter(23, "Style", "padding: 0;");
        builder.AddAttribute(24, "ChildContent", new RenderFragment(RenderCategories));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each category produces a subtitle, a MudStack of its shortcuts and a divider, and the
    /// divider comes after every category, including the last. The loop reuses the same sequence
    /// numbers on every pass and adds no keys, so frames are matched by position. This is
    /// acceptable here because the list does not change after initialization.
    /// </summary>
    private void RenderCategories(RenderTreeBuilder builder)
    {
        foreach (var category in _categories)
        {
            builder.OpenComponent<MudText>(25);
            builder.AddComponentParameter(26, "Typo", Typo.subtitle1);
            builder.AddComponentParameter(27, "Class", "shortcutCategoryText");
            builder.AddAttribute(28, "ChildContent", (RenderFragment)(textContent => textContent.AddContent(29, category.Text)));
            builder.CloseComponent();

            builder.OpenComponent<MudStack>(31);
            builder.AddComponentParameter(32, "Spacing", 4);
            // The lambda captures the foreach variable. C# gives each iteration its own copy, so
            // each stack renders its own category's shortcuts.
            builder.AddAttribute(33, "ChildContent", (RenderFragment)(stackContent => RenderShortcuts(stackContent, category.Shortcuts)));
            builder.CloseComponent();

            builder.OpenComponent<MudDivider>(74);
            builder.AddComponentParameter(75, "DividerType", DividerType.Middle);
            builder.AddComponentParameter(76, "Class", "my-6 noSideMargin");
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Each shortcut becomes a container div holding a description div and a button div. Elements
    /// are closed in reverse order of opening, and a missing CloseElement would nest every
    /// following shortcut inside this one.
    /// </summary>
    private void RenderShortcuts(RenderTreeBuilder builder, IReadOnlyList<Shortcut> shortcuts)
    {
        foreach (var shortcut in shortcuts)
        {
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "shortcutDetailContainer");

            builder.OpenElement(36, "div");
            builder.OpenComponent<MudText>(37);
            builder.AddComponentParameter(38, "Typo", Typo.body2);
            builder.AddAttribute(39, "ChildContent", (RenderFragment)(textContent => textContent.AddContent(40, shortcut.Details)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "shortcutButtonContainer");
            // Buttons are rendered in list order with no joining text, so Ctrl, Alt, F appears as
            // three keys from left to right.
            foreach (var button in shortcut.Buttons)
            {
                RenderButton(builder, button);
            }
            builder.CloseElement();

            builder.CloseElement();
        }
    }

    /// <summary>
    /// Checks the cases in order and takes the first match. A Text equal to the localized
    /// OrLowerCase is shown as plain text rather than a key, so Tab, or, Enter appears as two keys
    /// with a word between them. Text with no Icon becomes a small filled text button. Icon with no
    /// Text becomes an icon button with a size 14 IconComponent. Any other combination, including
    /// both set or both empty, falls to the last branch.
    /// </summary>
    private void RenderButton(RenderTreeBuilder builder, Button button)
    {
        // This check must come first, because a separator Button also has Text and no Icon and
        // would otherwise match the text-button branch.
        if (button.Text == KeyboardShortcutsViewStrings.Strings.OrLowerCase)
        {
            builder.OpenComponent<MudText>(44);
            builder.AddComponentParameter(45, "Typo", Typo.body2);
            builder.AddComponentParameter(46, "Class", "shortcutButtonTextOr");
            builder.AddAttribute(47, "ChildContent", (RenderFragment)(textContent => textContent.AddContent(48, button.Text)));
            builder.CloseComponent();
        }
        else if (!string.IsNullOrEmpty(button.Text) && string.IsNullOrEmpty(button.Icon))
        {
            builder.OpenComponent<MudButton>(49);
            builder.AddComponentParameter(50, "Variant", Variant.Filled);
            builder.AddComponentParameter(51, "Size", Size.Small);
            builder.AddComponentParameter(52, "Color", Color.Primary);
            builder.AddComponentParameter(53, "Class", "shortcutButtonText");
            builder.AddAttribute(54, "ChildContent", (RenderFragment)(buttonContent => buttonContent.AddContent(55, button.Text)));
            builder.CloseComponent();
        }
        else if (!string.IsNullOrEmpty(button.Icon) && string.IsNullOrEmpty(button.Text))
        {
            builder.OpenComponent<MudIconButton>(56);
            builder.AddComponentParameter(57, "Variant", Variant.Filled);
            builder.AddComponentParameter(58, "Color", Color.Primary);
            builder.AddComponentParameter(59, "Class", "shortcutButtonIcon");
            builder.AddAttribute(60, "ChildContent", (RenderFragment)(buttonContent =>
            {
                buttonContent.OpenComponent<IconComponent>(61);
                buttonContent.AddComponentParameter(62, "Icon", button.Icon);
                buttonContent.AddComponentParameter(63, "Size", 14);
                buttonContent.CloseComponent();
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudButton>(64);
            builder.AddComponentParameter(65, "Variant", Variant.Filled);
            builder.AddComponentParameter(66, "Size", Size.Small);
            builder.AddComponentParameter(67, "Color", Color.Primary);
            builder.AddComponentParameter(68, "Class", "shortcutButtonText");
            builder.AddAttribute(69, "ChildContent", (RenderFragment)(buttonContent =>
            {
                // The cast to MarkupString makes Blazor insert Icon as HTML markup instead of
                // encoded text.
                buttonContent.AddContent(70, (MarkupString)button.Icon);
                buttonContent.AddContent(71, " ");
                buttonContent.AddContent(72, button.Text);
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Runs once per component instance, before the first render. Because CreateCategories is
    /// synchronous, the categories already exist when that render happens.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _categories = CreateCategories();
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Configures and gets values from services after startup.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Limited to the first render so the device check runs only once. Later renders pass
        // firstRender as false and skip this block.
        if (firstRender)
        {
            // Initialize is awaited before FindResponsiveness calls IsMobile, and that order is
            // kept here.
            await DeviceService.Initialize();
            await FindResponsiveness();

            // FindResponsiveness has already requested a re-render after setting _mobile. This
            // call is a second request.
            await InvokeAsync(StateHasChanged);
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Updates the mobile flag based on the user's device size.
    /// </summary>
    private async Task FindResponsiveness()
    {
        // The result is stored in _mobile and a re-render is requested, so BuildRenderTree reads
        // the new value.
        var isMobile = await DeviceService.IsMobile();
        _mobile = isMobile;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Returns three categories with 5, 13 and 4 shortcuts. The list is built once, reading Strings
    /// at the time of initialization.
    /// </summary>
    private IReadOnlyList<Category> CreateCategories()
    {
        // Key names come from localized strings, while letter keys such as "F" are literal text.
        // Arrow keys are icon-only Buttons created with the named Icon argument. In
        // NavigateComponentsText the "or" is an ordinary Button and is recognized only by
        // RenderButton's comparison.
        return [
            new Category(KeyboardShortcutsViewStrings.Strings.ApplicationPackages, [
                new Shortcut(KeyboardShortcutsViewStrings.Strings.NavigateApplicationLeftText, [new Button(KeyboardShortcutsViewStrings.Strings.ControlKeyShort), new Button(Icon: "phosphor_arrow_left")]),
                new Shortcut(KeyboardShortcutsViewStrings.Strings.NavigateApplicationRightText, [new Button(KeyboardShortcutsViewStrings.Strings.ControlKeyShort), new Button(Icon: "phosphor_arrow_right")]),
                new Shortcut(KeyboardShortcutsViewStrings.Strings.OpenWorkflowContextualMenuText, [new Button(KeyboardShortcutsViewStrings.Strings.SpaceBarKey)]),
                new Shortcut(KeyboardShortcutsViewStrings.Strings.ToggleSearchText, [new Button(KeyboardShortcutsViewStrings.Strings.ControlKeyShort), new Button(KeyboardShortcutsViewStrings.Strings.AltKey), new Button("F")]),
                new Shortcut(KeyboardShortcutsViewStrings.Strings.StartWorkflowText, [new Button(KeyboardShortcutsViewStrings.Strings.EnterKey)]),
            ]),
            new Category(KeyboardShortcutsViewStrings.Strings.Applications, [
                new Shortcut(KeyboardShortcutsViewStrings.Strings.NavigateComponentsText, [new Button(KeyboardShortcutsViewStrings.Strings.TabKey), new Button(KeyboardShortcutsViewStrings.Strings.OrLowerCase), new Button(KeyboardShortcutsViewStrings.Strings.EnterKey)]),
                new Shortcut(KeyboardShortcutsViewStrings.Strings.SelectItemInListText, [new Button(KeyboardShortcutsViewStrings.Strings.EnterKey)]),
                new Shortcut(KeyboardShortcutsViewStrings.Strings.MoveToDefaultNextStepText, [new Button(KeyboardShortcutsViewStrings.Strings.ControlKeyShort), new Button(KeyboardShortcutsViewStrings.Strings.EnterKey)]),
                new Shortcut(KeyboardShortcutsViewStrings.Strings.NavigateItemsInListsText, [new Button(KeyboardShortcutsViewStrings.Strings.ControlKeyShort), new Button(Icon: "phosphor_arrow_up"), new Button(Icon: "phosphor_arrow_down")]),
                new Shortcut(KeyboardShortcutsViewStrings.Strings.NavigateNextTablePageText, [new Button(KeyboardShortcutsViewStrings.Strings.ControlKeyShort), new Button(KeyboardShortcutsViewStrings.Strings.AltKey), new Button("N")]),
                new Shortcut(KeyboardShortcutsViewStrings.Strings.NavigatePreviousTablePageText, [new Button(KeyboardShortcutsViewStrings.Strings.ControlKeyShort), new Button(KeyboardShortcutsViewStrings.Strings.AltKey), new Button("B")]),
                new Shortcut(KeyboardShortcutsViewStrings.Strings.ToggleSearchTable, [new Button(KeyboardShortcutsViewStrings.Strings.ControlKeyShort), new Button(KeyboardShortcutsViewStrings.Strings.AltKey), new Button("F")]),
                new Shortcut(KeyboardShortcutsViewStrings.Strings.SelectAndExecuteText, [new Button(KeyboardShortcutsViewStrings.Strings.EnterKey)]),
                new Shortcut(KeyboardShortcutsViewStrings.Strings.PauseWorkflowText, [new Button(KeyboardShortcutsViewStrings.Strings.ControlKeyShort), new Button(KeyboardShortcutsViewStrings.Strings.AltKey), new Button("H")]),
                new Shortcut(KeyboardShortcutsViewStrings.Strings.ExitWorkflowText, [new Button(KeyboardShortcutsViewStrings.Strings.ControlKeyShort), new Button(KeyboardShortcutsViewStrings.Strings.AltKey), new Button("Q")]),
                new Shortcut(KeyboardShortcutsViewStrings.Strings.CloseDialogText, [new Button(KeyboardShortcutsViewStrings.Strings.EscKey)]),
                new Shortcut(KeyboardShortcutsViewStrings.Strings.DisplayDateText, [new Button(KeyboardShortcutsViewStrings.Strings.AltKey), new Button(Icon: "phosphor_arrow_down")]),
                new Shortcut(KeyboardShortcutsViewStrings.Strings.GoToPreviousControlText, [new Button(KeyboardShortcutsViewStrings.Strings.ShiftKey), new Button(KeyboardShortcutsViewStrings.Strings.TabKey)])
            ]),
            new Category(KeyboardShortcutsViewStrings.Strings.Inboxes, [
                new Shortcut(KeyboardShortcutsViewStrings.Strings.NavigateInboxItemsUpText, [new Button(KeyboardShortcutsViewStrings.Strings.ControlKeyShort), new Button(Icon: "phosphor_arrow_up")]),
                new Shortcut(KeyboardShortcutsViewStrings.Strings.NavigateInboxItemsDownText, [new Button(KeyboardShortcutsViewStrings.Strings.ControlKeyShort), new Button(Icon: "phosphor_arrow_down")]),
                new Shortcut(KeyboardShortcutsViewStrings.Strings.OpenSearchText, [new Button(KeyboardShortcutsViewStrings.Strings.ControlKeyShort), new Button(KeyboardShortcutsViewStrings.Strings.AltKey), new Button("F")]),
                new Shortcut(KeyboardShortcutsViewStrings.Strings.OpenCalendarText, [new Button(KeyboardShortcutsViewStrings.Strings.ControlKeyShort), new Button(KeyboardShortcutsViewStrings.Strings.AltKey), new Button("C")])
            ])
        ];
    }

    /// <summary>
    /// One titled group of shortcuts, rendered by RenderCategories as a subtitle, a stack of
    /// shortcuts and a divider.
    /// </summary>
    private record Category(string Text, IReadOnlyList<Shortcut> Shortcuts);

    /// <summary>
    /// A description together with the ordered keys that trigger it.
    /// </summary>
    private record Shortcut(string Details, IReadOnlyList<Button> Buttons);

    /// <summary>
    /// Both fields default to empty strings. Which of them is non-empty decides RenderButton's
    /// branch, so setting both selects the combined icon-and-text button.
    /// </summary>
    private record Button(
        string Text = "",
        string Icon = "");
}
