/*
 * Renders the settings page as a Blazor component whose markup is built by hand with
 * RenderTreeBuilder and MudBlazor controls, and forwards every user change to a method on
 * ComponentViewModel. On initialisation the component subscribes to the view model's
 * PropertyChanged and re-renders through InvokeAsync(StateHasChanged); DisposeAsync removes that
 * handler and releases any JS module references. Small static helpers wrap each fragment in its
 * own region, so callers pass one outer sequence number and the helper numbers its inner frames
 * from zero. Controls whose key is listed in LockedSettingsKeys render disabled, and two of the
 * Clear actions ask for confirmation in a QuestionDialog before running the view model's clear
 * method.
 */
using Client.ViewModels;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Pages.Dialogs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Impl;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Values;

namespace Client.Web.Component.Shared.Pages.Home;

/// <summary>
/// Implements IAsyncDisposable so the PropertyChanged subscription made in OnInitializedAsync is
/// removed when the component leaves the render tree.
/// </summary>
public class SettingsView : PresenterViewComponentBase<SettingsViewModel, ISettingsView, ISettingsViewPresenter>, IAsyncDisposable
{
    /// <summary>
    /// Optional parent callback; after a theme change it receives the Theme that ThemeManager
    /// resolves for the chosen value, and when it is null only the view model is updated.
    /// </summary>
    [Parameter] public Action<Theme>? SetTheme { get; set; }

    /// <summary>
    /// JS module references that DisposeAsync releases and clears when they are non-null.
    /// </summary>
    private IJSObjectReference? _deviceModule = null;
    private IJSObjectReference? _osModule = null;

    /// <summary>
    /// Cascaded from an enclosing MudBlazor dialog when the view is hosted in one; otherwise it
    /// stays null.
    /// </summary>
    [CascadingParameter]
    private IMudDialogInstance? MudDialog { get; set; }

    /// <summary>
    /// Localised texts, read during every render, so each label reflects the strings current at
    /// that render.
    /// </summary>
    [Inject]
    private SingleTranslationResolver<ISettingsStrings> SettingsStrings { get; set; } = default!;
    
    [Inject]
    private IDialogService DialogService { get; set; } = default!;

    [Inject]
    private IThemeManager ThemeManager { get; set; } = default!;

    /// <summary>
    /// Emits the busy overlay and the settings container as siblings; sequence numbers are fixed
    /// literals because Blazor's diff matches frames by these numbers between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ProgressOverlay>(0);
        // IsBusy is read at render time, so the overlay updates only when a re-render runs, for
        // example after the view model raises PropertyChanged.
        builder.AddComponentParameter(1, "IsBusy", ComponentViewModel.IsBusy);
        builder.CloseComponent();

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "id", "settingsView");
        builder.OpenComponent<MudGrid>(4);
        builder.AddComponentParameter(5, "Spacing", 0);
        // The method group becomes the grid's RenderFragment, invoked whenever MudGrid renders its
        // child content.
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)BuildSettingsContent);
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Places the page heading, then one MudItem spanning all 12 columns at xs, sm and md that
    /// holds a flat MudPaper with the sections.
    /// </summary>
    private void BuildSettingsContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.h6);
        builder.AddComponentParameter(2, "Style", "white-space: normal;");
        builder.AddComponentParameter(3, "ChildContent", TextContent(SettingsStrings.Strings.Settings));
        builder.CloseComponent();

        builder.OpenComponent<MudItem>(4);
        builder.AddComponentParameter(5, "xs", 12);
        builder.AddComponentParameter(6, "sm", 12);
        builder.AddComponentParameter(7, "md", 12);
        builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudPaper>(0);
            item.AddComponentParameter(1, "Elevation", 0);
            item.AddComponentParameter(2, "Class", "mud-height-full");
            item.AddComponentParameter(3, "ChildContent", (RenderFragment)BuildPaperContent);
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Lays out language, theme, application, device, grid, scanner, diagnostic and local storage
    /// sections in that order, each later one preceded by a divider and title; the outer sequence
    /// numbers 0 to 18 rise with call order while each helper restarts its own numbering inside a
    /// region.
    /// </summary>
    private void BuildPaperContent(RenderTreeBuilder builder)
    {
        AddCardContent(builder, 0, "mt-3", true, grid =>
        {
            AddItem(grid, 0, "width-100", label => AddText(label, 0, Typo.body2, null, SettingsStrings.Strings.LanguageText));
            // The language select is never disabled, since a literal false is passed instead of an
            // IsLocked check; the chosen item's Code reaches ChangeLanguageCode.
            AddItem(grid, 1, "width-100 mt-1", select => AddSelect(select, 0, ComponentViewModel.GetLanguageName(ComponentViewModel.LanguageCode), ChangeLanguageCode, false, Typo.body2, items =>
            {
                foreach (var language in ComponentViewModel.AllLanguages)
                {
                    // Every item in the loop shares sequence 0, as is usual for frames emitted
                    // inside a loop.
                    AddSelectItem(items, 0, language.Code, TextContent(language.Name));
                }
            }));
        });

        // The theme row sits directly in the paper rather than in a card grid; the strings
        // "Default", "Dark" and "Light" are the values handed to ChangeDarkMode.
        AddItem(builder, 1, "width-100 mt-4", theme =>
        {
            AddText(theme, 0, Typo.body2, null, SettingsStrings.Strings.ThemeText);
            AddSelect(theme, 1, ComponentViewModel.Theme, ChangeDarkMode, IsLocked("ThemeKey"), Typo.body2, items =>
            {
                AddSelectItem(items, 0, "Default", TextContent(SettingsStrings.Strings.BrowserDefaultText));
                AddSelectItem(items, 1, "Dark", TextContent(SettingsStrings.Strings.DarkModeText));
                AddSelectItem(items, 2, "Light", TextContent(SettingsStrings.Strings.LightModeText));
            });
        });

        AddDivider(builder, 2);
        AddCategoryTitle(builder, 3, SettingsStrings.Strings.ApplicationSettingsText);
        AddCardContent(builder, 4, "mt-2", false, grid =>
        {
            // Each switch is disabled when its lockedKey is found in LockedSettingsKeys, so the
            // key string must match the entry used there exactly, including its casing.
            AddSwitchRow(grid, 0, "settingsMudGridItemSwitch", SettingsStrings.Strings.UserStepExpandedPerDefaultText, ComponentViewModel.UserStepExpandedPerDefault, SetUserStepExpanded, "UserStepExpandedPerDefault");
            AddDescription(grid, 1, SettingsStrings.Strings.UserStepExpandedPerDefaultDescText);
            // Clearing stored expand states goes through a confirmation dialog, see
            // ClearExpandedUserSteps.
            AddClearRow(grid, 2, SettingsStrings.Strings.ClearDescriptionExpand, ClearExpandedUserSteps);
        });

        AddDivider(builder, 5);
        AddCategoryTitle(builder, 6, SettingsStrings.Strings.DeviceSettingsText);
        AddCardContent(builder, 7, "mt-2", false, grid =>
        {
            AddSwitchRow(grid, 0, "settingsMudGridItemSwitch", SettingsStrings.Strings.SoundOnCheckpointText, ComponentViewModel.CheckpointSound, SetCheckpointSound, "soundOnCheckpoint");
            AddSwitchRow(grid, 1, "settingsMudGridItemSwitch mt-3", SettingsStrings.Strings.SoundOnErrorText, ComponentViewModel.ErrorSound, SetErrorSound, "ErrorSound");
        });

        AddDivider(builder, 8);
        AddCategoryTitle(builder, 9, SettingsStrings.Strings.GridSettingsText);
        AddCardContent(builder, 10, "mt-2", true, grid =>
        {
            AddItem(grid, 0, "width-100", label => AddText(label, 0, Typo.body2, null, SettingsStrings.Strings.GridRowsPerPageText));
            // Row counts come from NumberOfDataGridRows.NumberOfRows; items get no child content,
            // only their int value.
            AddItem(grid, 1, "width-100", select => AddSelect(select, 0, ComponentViewModel.NumberOfGridRows, ChangeNumberOfGridRows, IsLocked("NumberOfGridRows"), Typo.body2, items =>
            {
                foreach (int rows in NumberOfDataGridRows.NumberOfRows)
                {
                    AddSelectItem(items, 0, rows, null);
                }
            }));
            AddDescription(grid, 2, SettingsStrings.Strings.GridRowsPerPageDesc);
            AddClearRow(grid, 3, SettingsStrings.Strings.ClearDescriptionGrid, ClearNumberOfGridRows);
        });

        AddDivider(builder, 11);
        AddCategoryTitle(builder, 12, SettingsStrings.Strings.ScannerSettingsText);
        AddCardContent(builder, 13, "mt-2", true, grid =>
        {
            AddItem(grid, 0, "width-100", label => AddText(label, 0, Typo.body2, null, SettingsStrings.Strings.ScannerListenerText));
            // Modes are the ints 0, 1 and 2; no Typo is passed, so the select keeps MudSelect's
            // default typography.
            AddItem(grid, 1, "width-100", select => AddSelect(select, 0, ComponentViewModel.WedgeListenerMode, ChangeMode, IsLocked("ScannerWedgeMode"), null, items =>
            {
                AddSelectItem(items, 0, 0, TextContent(SettingsStrings.Strings.NoneListenerModeText));
                AddSelectItem(items, 1, 1, TextContent(SettingsStrings.Strings.PreSuffixListenerModeText));
                AddSelectItem(items, 2, 2, TextContent(SettingsStrings.Strings.EnterListenerModeText));
            }));

            // The suffix choice exists only while IsModePreSuffix is true, so it appears or
            // disappears on the re-render that follows a mode change reported through
            // PropertyChanged.
            if (ComponentViewModel.IsModePreSuffix)
            {
                AddItem(grid, 2, "mt-4 width-100", label => AddText(label, 0, Typo.body2, null, SettingsStrings.Strings.BarcodePreSuffixText));
                // The selected separator character itself, not its label, is passed to
                // ChangeSuffix.
                AddItem(grid, 3, "width-100", select => AddSelect(select, 0, ComponentViewModel.Suffix, ChangeSuffix, IsLocked("SuffixKey"), null, items =>
                {
                    AddSelectItem(items, 0, ";", TextContent(SettingsStrings.Strings.SemicolonCharacter));
                    AddSelectItem(items, 1, ",", TextContent(SettingsStrings.Strings.CommaCharacter));
                    AddSelectItem(items, 2, "|", TextContent(SettingsStrings.Strings.PipeCharacter));
                }));
            }
        });

        AddDivider(builder, 14);
        AddCategoryTitle(builder, 15, SettingsStrings.Strings.DiagnosticSettings);
        AddCardContent(builder, 16, "mt-2", false, grid =>
        {
            AddSwitchRow(grid, 0, "settingsMudGridItemSwitch", SettingsStrings.Strings.EnableDiagnosticPanel, ComponentViewModel.DiagnosticEnabled, SetDiagnosticSettings, "diagnosticEnabled");
        });

        AddDivider(builder, 17);
        AddCardContent(builder, 18, "mt-2", false, grid =>
        {
            // Builds the local storage row by hand: title floated left, MudSpacer pushing the
            // Clear button to the right.
            AddItem(grid, 0, "settingsMudGridItemSwitch", row =>
            {
                row.OpenElement(0, "div");
                row.AddAttribute(1, "style", "float: left; padding-top: 10px;");
                AddCategoryTitle(row, 2, SettingsStrings.Strings.LocalStorageSettings);
                row.CloseElement();
                row.OpenComponent<MudSpacer>(3);
                row.CloseComponent();
                row.OpenElement(4, "div");
                row.AddAttribute(5, "class", "settingsSwitchContainer");
                row.AddAttribute(6, "style", "padding-top: 10px;");
                row.OpenComponent<MudButton>(7);
                row.AddComponentParameter(8, "Color", Color.Primary);
                // Unlike the other Clear actions, this one calls the view model directly without a
                // confirmation dialog.
                row.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearLocalStorage));
                row.AddComponentParameter(10, "ChildContent", TextContent(SettingsStrings.Strings.ClearLocalStorage));
                row.CloseComponent();
                row.CloseElement();
            });
        });
    }

    /// <summary>
    /// Wraps a string in a RenderFragment; the text is captured now and written when the fragment
    /// runs.
    /// </summary>
    private static RenderFragment TextContent(string? text) => builder => builder.AddContent(0, text);

    /// <summary>
    /// True when the key is listed in the view model's locked keys; used to set Disabled on the
    /// matching control.
    /// </summary>
    private bool IsLocked(string key) => ComponentViewModel.LockedSettingsKeys.Contains(key);

    /// <summary>
    /// Opens a region so the inner sequence numbers 0 to 3 do not clash with the caller's; Class is
    /// only set when given, leaving MudText's default otherwise.
    /// </summary>
    private static void AddText(RenderTreeBuilder builder, int sequence, Typo typo, string? cssClass, string? text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", typo);
        if (cssClass is not null)
        {
            builder.AddComponentParameter(2, "Class", cssClass);
        }
        builder.AddComponentParameter(3, "ChildContent", TextContent(text));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Category headings share one style: subtitle1 with the settingsCategoryTitle class.
    /// </summary>
    private static void AddCategoryTitle(RenderTreeBuilder builder, int sequence, string? text)
    {
        AddText(builder, sequence, Typo.subtitle1, "settingsCategoryTitle", text);
    }

    /// <summary>
    /// Middle-type divider with vertical margin and no side margin, placed before each section.
    /// </summary>
    private static void AddDivider(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudDivider>(0);
        builder.AddComponentParameter(1, "DividerType", DividerType.Middle);
        builder.AddComponentParameter(2, "Class", "my-4 noSideMargin");
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Generic grid cell; Style is added only when supplied, which AddDescription uses for its 85%
    /// width.
    /// </summary>
    private static void AddItem(RenderTreeBuilder builder, int sequence, string cssClass, RenderFragment content, string? style = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "Class", cssClass);
        if (style is not null)
        {
            builder.AddComponentParameter(2, "Style", style);
        }
        builder.AddComponentParameter(3, "ChildContent", content);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Wraps content in an unpadded card holding a MudGrid; Spacing is forced to 0 only when
    /// withoutSpacing is true, otherwise MudGrid's default spacing applies.
    /// </summary>
    private static void AddCardContent(RenderTreeBuilder builder, int sequence, string gridClass, bool withoutSpacing, RenderFragment content)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudCardContent>(0);
        builder.AddComponentParameter(1, "Class", "pa-0");
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudGrid>(0);
            if (withoutSpacing)
            {
                card.AddComponentParameter(1, "Spacing", 0);
            }
            card.AddComponentParameter(2, "Class", gridClass);
            card.AddComponentParameter(3, "ChildContent", content);
            card.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Secondary explanation text in light grey, limited to 85% width so it wraps before the row's
    /// right edge.
    /// </summary>
    private static void AddDescription(RenderTreeBuilder builder, int sequence, string? text)
    {
        AddItem(builder, sequence, "settingsMudGridItem mt-1", description => AddText(description, 0, Typo.button, "lightGrayTextColor", text), "width: 85%");
    }

    /// <summary>
    /// Generic over the option type; the shown value comes from the caller at render time, and
    /// onChanged is wrapped in an EventCallback&lt;T&gt; with this component as receiver.
    /// </summary>
    private void AddSelect<T>(RenderTreeBuilder builder, int sequence, T value, Action<T> onChanged, bool disabled, Typo? typo, RenderFragment items)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudSelect<T>>(0);
        builder.AddComponentParameter(1, "Value", value);
        builder.AddComponentParameter(2, "Variant", Variant.Outlined);
        builder.AddComponentParameter(3, "Margin", Margin.Dense);
        builder.AddComponentParameter(4, "AnchorOrigin", Origin.BottomLeft);
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<T>(this, onChanged));
        builder.AddComponentParameter(6, "Disabled", disabled);
        // Typo is optional; the scanner selects pass null and keep the default.
        if (typo.HasValue)
        {
            builder.AddComponentParameter(7, "Typo", typo.Value);
        }
        builder.AddComponentParameter(8, "Class", "custom-mud-select");
        builder.AddComponentParameter(9, "ChildContent", items);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Child content is optional; without it no ChildContent parameter is set on the item.
    /// </summary>
    private static void AddSelectItem<T>(RenderTreeBuilder builder, int sequence, T value, RenderFragment? content)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudSelectItem<T>>(0);
        builder.AddComponentParameter(1, "Value", value);
        builder.AddComponentParameter(2, "Class", "settingsMudSelectItem");
        if (content is not null)
        {
            builder.AddComponentParameter(3, "ChildContent", content);
        }
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// One labelled toggle row: label floated left, MudSpacer, then a MudSwitch whose Disabled
    /// state comes from IsLocked(lockedKey) at render time.
    /// </summary>
    private void AddSwitchRow(RenderTreeBuilder builder, int sequence, string cssClass, string? label, bool value, Action<bool> onChanged, string lockedKey)
    {
        AddItem(builder, sequence, cssClass, row =>
        {
            row.OpenElement(0, "div");
            row.AddAttribute(1, "style", "float: left;");
            AddText(row, 2, Typo.body2, null, label);
            row.CloseElement();
            row.OpenComponent<MudSpacer>(3);
            row.CloseComponent();
            row.OpenElement(4, "div");
            row.AddAttribute(5, "class", "settingsSwitchContainer");
            row.OpenComponent<MudSwitch<bool>>(6);
            row.AddComponentParameter(7, "Class", "custom-mud-switch");
            row.AddComponentParameter(8, "Value", value);
            row.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<bool>(this, onChanged));
            row.AddComponentParameter(10, "Color", Color.Primary);
            row.AddComponentParameter(11, "Disabled", IsLocked(lockedKey));
            row.CloseComponent();
            row.CloseElement();
        });
    }

    /// <summary>
    /// Row with a description on the left and a Clear button on the right; onClick runs on each
    /// press.
    /// </summary>
    private void AddClearRow(RenderTreeBuilder builder, int sequence, string? description, Action onClick)
    {
        AddItem(builder, sequence, "settingsMudGridItemSwitch mt-2", row =>
        {
            row.OpenElement(0, "div");
            row.AddAttribute(1, "style", "float: left;");
            AddText(row, 2, Typo.button, "primaryTextColor", description);
            row.CloseElement();
            row.OpenComponent<MudSpacer>(3);
            row.CloseComponent();
            row.OpenElement(4, "div");
            row.AddAttribute(5, "class", "settingsButtonContainer");
            row.OpenComponent<MudButton>(6);
            row.AddComponentParameter(7, "Color", Color.Primary);
            row.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            row.AddComponentParameter(9, "ChildContent", TextContent(SettingsStrings.Strings.Clear));
            row.CloseComponent();
            row.CloseElement();
        });
    }

    /// <summary>
    /// Subscribes before the base initialisation; DisposeAsync removes the same handler, without
    /// which the view model would keep calling into a disposed component.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        ComponentViewModel.PropertyChanged += StateChanged;
        await base.OnInitializedAsync();
    }

    private void ChangeLanguageCode(string languageCode)
    {
        ComponentViewModel.ChangeLanguage(languageCode);
    }

    private void ChangeNumberOfGridRows(int numberOfRows)
    {
        ComponentViewModel.ChangeNumberOfGridRows(numberOfRows);
    }

    private void ChangeSuffix(string suffix)
    {
        ComponentViewModel.ChangeBarcodeSuffix(suffix);
    }

    private void ChangeMode(int value)
    {
        ComponentViewModel.ChangeScannerWedgeMode(value);
    }

    /// <summary>
    /// Updates the view model first, then lets the parent apply the visual theme; with "Dark" the
    /// parent receives ThemeManager.GetTheme("Dark").
    /// </summary>
    private void ChangeDarkMode(string value)
    {
        ComponentViewModel.ChangeTheme(value);
        SetTheme?.Invoke(ThemeManager.GetTheme(value));
    }


    private void SetCheckpointSound(bool value)
    {
        ComponentViewModel.ChangeCheckpointSound(value);
    }

    private void SetDiagnosticSettings(bool value)
    {
        ComponentViewModel.EnableDiagnostic(value);
    }

    private void SetErrorSound(bool value)
    {
        ComponentViewModel.ChangeErrorSound(value);
    }

    private void SetUserStepExpanded(bool value)
    {
        ComponentViewModel.ChangeUserStepExpanded(value);
    }

    private void ClearLocalStorage()
    {
        ComponentViewModel.ClearFlowScriptLocalStorage();
    }

    /// <summary>
    /// The grid row reset is passed to QuestionDialog as PositiveAction, so it runs only if the
    /// dialog invokes that action; the dialog title is the Clear text.
    /// </summary>
    private async void ClearNumberOfGridRows()
    {
        DialogParameters parameters = new()
        {
            { "PositiveAction", new Action(ComponentViewModel.ClearGridRows) },
            { "Message", SettingsStrings.Strings.AreYouSure },
            { "NegativeText", SettingsStrings.Strings.No },
            { "PositiveText", SettingsStrings.Strings.Yes },
        };

        await DialogService.ShowAsync<QuestionDialog>(SettingsStrings.Strings.Clear, parameters);
    }

    /// <summary>
    /// Same confirmation flow as ClearNumberOfGridRows; parameter order does not matter because
    /// DialogParameters are looked up by name.
    /// </summary>
    private async void ClearExpandedUserSteps()
    {
        DialogParameters parameters = new()
        {
            { "PositiveAction", new Action(ComponentViewModel.ClearUserExpandedStates) },
            { "Message", SettingsStrings.Strings.AreYouSure },
            { "PositiveText", SettingsStrings.Strings.Yes },
            { "NegativeText", SettingsStrings.Strings.No },
        };

        await DialogService.ShowAsync<QuestionDialog>(SettingsStrings.Strings.Clear, parameters);
    }

    /// <summary>
    /// PropertyChanged may be raised outside the renderer's context, so StateHasChanged is
    /// dispatched through InvokeAsync; sender and arguments are ignored.
    /// </summary>
    private async void StateChanged(object? _, EventArgs __)
    {
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Each module is disposed and then set to null, so a second call skips it; the PropertyChanged
    /// handler is removed last.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (_deviceModule is not null)
        {
            await _deviceModule.DisposeAsync();
            _deviceModule = null;
        }

        if (_osModule is not null)
        {
            await _osModule.DisposeAsync();
            _osModule = null;
        }

        ComponentViewModel.PropertyChanged -= StateChanged;
    }
}
