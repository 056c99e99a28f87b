/*
 * Hosts the inbox as a MudBlazor dialog, builds its title bar, search panel, error alert and inbox
 * list by hand in a render tree, and handles keyboard shortcuts, focus and dialog closing.
 * InboxDialog creates its InboxViewModel from a presenter built for the InboxTransition parameter
 * and subscribes to its events. Those events lead to re-renders, navigation or closing the dialog.
 * After rendering, a captured InboxView reference is used to focus items and change the sort mode.
 * The one-shot flag _hasFocused is shared by render, toggle and start handlers, so keyboard focus
 * moves only once after each reset.
 */
using Client.ViewModels;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Composition;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Pages.Home;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using MudBlazor.Interfaces;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;


namespace Client.Web.Component.Shared.Pages.Dialogs;

using ElbeRix.Framework.Util;

public class InboxDialog
    : PresenterViewComponentBase<InboxViewModel, IInboxView, IInboxViewPresenter>, IKeyListener
{
    /// <summary>
    /// SVG path markup passed to MudBlazor as icon values; it marks the active sort option in
    /// BuildSortOption.
    /// </summary>
    private const string CheckIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 16.17L4.83 12l-1.42 1.41L9 19 21 7l-1.41-1.41z\"/>";

    /// <summary>
    /// Used for the title close button and for the search clear button.
    /// </summary>
    private const string CloseIcon =
        "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18.3 5.71c-.39-.39-1.02-.39-1.41 0L12 10.59 7.11 5.7c-.39-.39-1.02-.39-1.41 0-.39.39-.39 1.02 0 1.41L10.59 12 5.7 16.89c-.39.39-.39 1.02 0 1.41.39.39 1.02.39 1.41 0L12 13.41l4.89 4.89c.39.39 1.02.39 1.41 0 .39-.39.39-1.02 0-1.41L13.41 12l4.89-4.89c.38-.38.38-1.02 0-1.4z\"/>";

    /// <summary>
    /// Shown as the icon of the load-error alert in BuildDialogContent.
    /// </summary>
    private const string WarningIcon =
        "<path d=\"M4.47 21h15.06c1.54 0 2.5-1.67 1.73-3L13.73 4.99c-.77-1.33-2.69-1.33-3.46 0L2.74 18c-.77 1.33.19 3 1.73 3zM12 14c-.55 0-1-.45-1-1v-2c0-.55.45-1 1-1s1 .45 1 1v2c0 .55-.45 1-1 1zm1 4h-2v-2h2v2z\"/>";

    /// <summary>
    /// Captured by reference in BuildDialogContent, so it is null until the dialog content has
    /// rendered once; the focus and sort methods check for this.
    /// </summary>
    private InboxView? _inboxView;

    /// <summary>
    /// Assigned by the reference capture in BuildSearchField; OnAfterRenderAsync uses it only while
    /// the search panel is open.
    /// </summary>
    private MudTextField<string> _searchTextField = null!;

    /// <summary>
    /// Created lazily by DebounceSearch and then reused, so the debounce state lasts across
    /// keystrokes.
    /// </summary>
    private Action? _debounce;

    /// <summary>
    /// Null until the first render connects the key listener; Dispose disconnects only when it was
    /// set.
    /// </summary>
    private Guid? _connectionId;
    /// <summary>
    /// Set in OnInitializedAsync; Dispose unsubscribes only when it is non-null.
    /// </summary>
    private Guid? _token;
    [Inject] private IInboxStrings InboxStrings { get; set; } = null!;
    [Inject] private IViewInjector ViewInjector { get; set; } = null!;
    [Inject] private KeyEventService KeyEventService { get; set; } = null!;
    [Inject] private WindowSizeManagerService SizeManager { get; set; } = null!;
    [Inject] private INavigationManager NavigationManager { get; set; } = null!;

    [Parameter] public required InboxTransition InboxTransition { get; set; }

    [Parameter] public EventCallback<bool> OnSearchFieldOpen { get; set; }

    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;

    /// <summary>
    /// The root is a MudDialog whose title and body come from the two builder methods. Clicking the
    /// backdrop runs CloseDialog, as the Escape key does.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddAttribute(1, "Class", "inboxDialogContainer");
        builder.AddAttribute(2, "DefaultFocus", DefaultFocus.FirstChild);
        builder.AddAttribute(3, "OnBackdropClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
        builder.AddAttribute(4, "TitleContent", (RenderFragment) BuildTitleContent);
        builder.AddAttribute(5, "DialogContent", (RenderFragment) BuildDialogContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Each toolbar button is wrapped in its own region because BuildToolbarButton always starts
    /// its sequence numbers at 0. Without the regions those numbers would collide with this
    /// method's own sequence numbers.
    /// </summary>
    private void BuildTitleContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "inboxDialogTitleContent");

        builder.OpenComponent<MudText>(2);
        builder.AddAttribute(3, "Class", "inboxDialogTitle");
        builder.AddAttribute(4, "Typo", Typo.body1);
        builder.AddAttribute(5, "ChildContent", (RenderFragment) (title => title.AddContent(0, ComponentViewModel.InboxTitle)));
        builder.CloseComponent();

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "inboxDialogTitleButtons");

        builder.OpenRegion(8);
        BuildToolbarButton(builder, InboxStrings.Refresh, "refreshButtonInbox", ReloadInboxes, "arrows_clockwise", null);
        builder.CloseRegion();

        builder.OpenRegion(9);
        // The active state of the search button follows _searchFieldOpen, so its icon color
        // changes when the search panel opens.
        BuildToolbarButton(builder, InboxStrings.SearchHint, "searchButtonInbox", ToggleSearchField, "magnifying_glass", _searchFieldOpen);
        builder.CloseRegion();

        builder.OpenRegion(10);
        // The active state follows the view model's ShowCalendar, which ToggleCalendar flips.
        BuildToolbarButton(builder, InboxStrings.Calendar, "calendarButtonInbox", ToggleCalendar, "date_calendar", ComponentViewModel.ShowCalendar);
        builder.CloseRegion();

        builder.OpenComponent<MudMenu>(11);
        builder.AddAttribute(12, "AnchorOrigin", Origin.BottomRight);
        builder.AddAttribute(13, "TransformOrigin", Origin.TopRight);
        // The menu activator button is given no click handler, so no OnClick attribute is rendered
        // on it.
        builder.AddAttribute(14, "ActivatorContent", (RenderFragment) (activator =>
            BuildToolbarButton(activator, InboxStrings.SortBy, "sortByButtonInbox", null, "funnel_simple", null)));
        builder.AddAttribute(15, "ChildContent", (RenderFragment) (items =>
        {
            items.OpenRegion(0);
            BuildSortOption(items, "sortByDefaultButtonInbox", InboxSortMode.Default, InboxStrings.Default);
            items.CloseRegion();

            items.OpenRegion(1);
            BuildSortOption(items, "sortByImportantButtonInbox", InboxSortMode.Priority, InboxStrings.Priority);
            items.CloseRegion();

            items.OpenRegion(2);
            BuildSortOption(items, "sortByDateAscendingButtonInbox", InboxSortMode.DateAscending, InboxStrings.DateAscending);
            items.CloseRegion();

            items.OpenRegion(3);
            BuildSortOption(items, "sortByDateDescendingButtonInbox", InboxSortMode.DateDescending, InboxStrings.DateDescending);
            items.CloseRegion();
        }));
        builder.CloseComponent();

        builder.CloseElement();

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "inboxDialogCloseButton");
        builder.OpenComponent<MudTooltip>(18);
        builder.AddAttribute(19, "Text", InboxStrings.Close);
        builder.AddAttribute(20, "ChildContent", (RenderFragment) (tooltip =>
        {
            tooltip.OpenComponent<MudIconButton>(0);
            tooltip.AddAttribute(1, "data-test", "closeButtonInbox");
            tooltip.AddAttribute(2, "Size", Size.Medium);
            tooltip.AddAttribute(3, "Icon", CloseIcon);
            tooltip.AddAttribute(4, "Edge", Edge.Start);
            tooltip.AddAttribute(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
            tooltip.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// When onClick is null, no OnClick attribute is added. When isActive is null, no IconColor is
    /// set. Otherwise GetInboxIconColor chooses the color: true gives the active color and false
    /// gives null.
    /// </summary>
    private void BuildToolbarButton(RenderTreeBuilder builder, string tooltip, string dataTest, Action? onClick,
        string icon, bool? isActive)
    {
        builder.OpenComponent<MudTooltip>(0);
        builder.AddAttribute(1, "Text", tooltip);
        builder.AddAttribute(2, "ChildContent", (RenderFragment) (button =>
        {
            button.OpenComponent<MudButton>(0);
            button.AddAttribute(1, "data-test", dataTest);
            button.AddAttribute(2, "Class", "inboxIconButton");
            if (onClick != null)
            {
                button.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            }

            button.AddAttribute(4, "ChildContent", (RenderFragment) (content =>
            {
                content.OpenComponent<IconComponent>(0);
                content.AddAttribute(1, "Icon", icon);
                if (isActive.HasValue)
                {
                    content.AddAttribute(2, "IconColor", GetInboxIconColor(isActive.Value));
                }

                content.AddAttribute(3, "Size", 24);
                content.CloseComponent();
            }));
            button.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each item's class comes from GetActiveStyle, so only the item matching the current sort mode
    /// gets the extra class. A click passes this item's sortMode to SetInboxSort.
    /// </summary>
    private void BuildSortOption(RenderTreeBuilder builder, string dataTest, InboxSortMode sortMode, string label)
    {
        builder.OpenComponent<MudMenuItem>(0);
        builder.AddAttribute(1, "data-test", dataTest);
        builder.AddAttribute(2, "Class", GetActiveStyle(sortMode));
        builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetInboxSort(sortMode)));
        builder.AddAttribute(4, "ChildContent", (RenderFragment) (content =>
        {
            content.OpenElement(0, "div");
            content.AddAttribute(1, "class", "inboxDialogSortOptionDisplay");
            content.AddContent(2, label);
            content.OpenComponent<MudIcon>(3);
            content.AddAttribute(4, "Class", "inboxDialogSortOptionIcon");
            content.AddAttribute(5, "Icon", CheckIcon);
            content.AddAttribute(6, "Size", Size.Small);
            content.CloseComponent();
            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The alert appears only when the view model's ErrorMessage holds a value. The InboxView is
    /// always rendered below it, gets the same view model, and receives CloseDialog so it can close
    /// the dialog itself.
    /// </summary>
    private void BuildDialogContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "height: 100%; display: flex; flex-direction: column;");

        builder.OpenComponent<MudExpansionPanels>(2);
        builder.AddAttribute(3, "Elevation", 0);
        builder.AddAttribute(4, "ChildContent", (RenderFragment) BuildSearchPanel);
        builder.CloseComponent();

        if (ComponentViewModel.ErrorMessage.TryGetValue(out var error))
        {
            builder.OpenComponent<MudAlert>(5);
            builder.AddAttribute(6, "Icon", WarningIcon);
            builder.AddAttribute(7, "Class", "inboxDialogLoaderErrorMessage");
            builder.AddAttribute(8, "Style", "--mud-palette-warning: #FF6600;");
            builder.AddAttribute(9, "Severity", Severity.Warning);
            builder.AddAttribute(10, "ChildContent", (RenderFragment) (alert =>
            {
                alert.AddContent(0, "The Inbox failed during load: ");
                alert.AddContent(1, error);
            }));
            builder.CloseComponent();
        }

        builder.OpenComponent<InboxView>(11);
        builder.AddAttribute(12, "ViewModel", ComponentViewModel);
        builder.AddAttribute(13, "CloseAction", (Action) CloseDialog);
        // This capture is the only place _inboxView is assigned, and FocusFirstInboxItem,
        // SetInboxSort, SwitchSort and SwitchFocusedInboxItem all depend on it.
        builder.AddComponentReferenceCapture(14, value => _inboxView = (InboxView) value);
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// The panel's Expanded state is bound to _searchFieldOpen, so ToggleSearchField and
    /// InboxStarted open and close it through a re-render.
    /// </summary>
    private void BuildSearchPanel(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudExpansionPanel>(0);
        builder.AddAttribute(1, "HideIcon", true);
        builder.AddAttribute(2, "Expanded", _searchFieldOpen);
        builder.AddAttribute(3, "Class", "inboxDialogSearchFieldContainer");
        builder.AddAttribute(4, "ChildContent", (RenderFragment) BuildSearchField);
        builder.CloseComponent();
    }

    private void BuildSearchField(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "display: flex; align-items: center; height: 100%; position: relative;");

        // Value and ValueChanged keep SearchText in sync. TextChanged starts the debounced
        // refresh, and Immediate makes the field report on each keystroke rather than on blur.
        builder.OpenComponent<MudTextField<string>>(2);
        builder.AddAttribute(3, "TextChanged", EventCallback.Factory.Create<string>(this, DebounceSearch));
        builder.AddAttribute(4, "Class", "inboxSearch");
        builder.AddAttribute(5, "Disabled", !_searchFieldOpen);
        builder.AddAttribute(6, "Immediate", true);
        builder.AddAttribute(7, "Placeholder", InboxStrings.SearchHint);
        builder.AddAttribute(8, "Variant", Variant.Outlined);
        builder.AddAttribute(9, "Lines", 1);
        builder.AddAttribute(10, "Clearable", false);
        builder.AddAttribute(11, "InputType", InputType.Text);
        builder.AddAttribute(12, "Margin", Margin.Dense);
        builder.AddAttribute(13, "Value", ComponentViewModel.SearchText);
        builder.AddAttribute(14, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => ComponentViewModel.SearchText = value));
        builder.AddComponentReferenceCapture(15, value => _searchTextField = (MudTextField<string>) value);
        builder.CloseComponent();

        // The clear button is rendered only when there is text to clear.
        if (!string.IsNullOrEmpty(ComponentViewModel.SearchText))
        {
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "inboxDialogClearTextButton");
            builder.OpenComponent<MudIconButton>(18);
            builder.AddAttribute(19, "Size", Size.Small);
            builder.AddAttribute(20, "Disabled", !_searchFieldOpen);
            builder.AddAttribute(21, "Icon", CloseIcon);
            builder.AddAttribute(22, "Edge", Edge.Start);
            builder.AddAttribute(23, "Style", "top: 0; right: 0; position: relative");
            builder.AddAttribute(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearSearchField));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// For example, when the current mode is Priority, the Priority item gets
    /// "inboxDialogSortOption active" and the others get "inboxDialogSortOption".
    /// </summary>
    private string GetActiveStyle(InboxSortMode sortMode)
    {
        var activeString = ComponentViewModel.SortMode == sortMode ? " active" : "";
        return $"inboxDialogSortOption{activeString}";
    }

    private string? GetInboxIconColor(bool isActive)
    {
        return isActive ? "#0B64F4" : null;
    }

    /// <summary>
    /// The size subscription token is stored before base initialization so that Dispose can
    /// unsubscribe it.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _token = SizeManager.Subscribe(OnSizeChange);
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// The five handlers attached here are detached one for one in Dispose. Any new subscription
    /// needs a matching removal there.
    /// </summary>
    protected override InboxViewModel ResolveViewModel()
    {
        var viewModel = new InboxViewModel(ViewInjector.CreateInboxViewPresenter(InboxTransition));
        viewModel.PropertyChanged += StateChanged;
        viewModel.TransitionedToLogin += TransitionedToLoginView;
        viewModel.TransitionedToExecution += StartExecution;
        viewModel.ClosedInbox += CloseInboxRequested;
        viewModel.OnStarted += InboxStarted;

        return viewModel;
    }

    private bool _searchFieldOpen;
    private bool _hasUserToggledSearch;
    private bool _hasFocused;

    /// <summary>
    /// On the first render the dialog connects as a key listener and refreshes the MudDialog. After
    /// every render, the search field is focused once while search is open. Otherwise
    /// FocusFirstInboxItem is tried, and it returns early unless its own conditions hold.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            _connectionId = KeyEventService.Connect((IKeyListener) this, 2);
            (MudDialog as IMudStateHasChanged)?.StateHasChanged();
        }

        // Setting _hasFocused before awaiting keeps later renders from moving focus back into the
        // field while the user works elsewhere.
        if (_searchFieldOpen && !_hasFocused)
        {
            _hasFocused = true;
            await _searchTextField.FocusAsync();
        }
        else
        {
            await FocusFirstInboxItem();
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// The handler runs on the renderer's dispatcher. Unless the user has already toggled search,
    /// the panel opens only when the view model reports previously searched text. Resetting
    /// _hasFocused lets the next render place focus again.
    /// </summary>
    private void InboxStarted(object? sender, EventArgs e)
    {
        InvokeAsync(() =>
        {
            if (!_hasUserToggledSearch)
            {
                _searchFieldOpen = ComponentViewModel.SearchedText.IsSome();
                _hasFocused = false;
            }

            StateHasChanged();
            (MudDialog as IMudStateHasChanged)?.StateHasChanged();
        })
        .CatchAndLog();
    }

    /// <summary>
    /// This is a one-based index of the focused inbox item. 0 means none, as after a debounced
    /// search.
    /// </summary>
    private int _focusItemId;

    /// <summary>
    /// Focus moves to item 1 only when search is closed, no focus has been placed since the last
    /// reset, and the captured view has at least one item.
    /// </summary>
    private async Task FocusFirstInboxItem()
    {
        if (_searchFieldOpen || _hasFocused || _inboxView is not { TotalNumberOfInboxItems: > 0 })
        {
            return;
        }

        _hasFocused = true;
        _focusItemId = 1;
        await _inboxView.FocusItem(_focusItemId);
    }

    /// <summary>
    /// Repeated key events are ignored. Every path returns true. When an item raises the event with
    /// its id, that id becomes the focus index, so arrow navigation continues from the clicked or
    /// focused item.
    /// </summary>
    public ValueTask<bool> OnKeyDown(KeyboardEventArgs args, int id = -1)
    {
        if (args.Repeat)
        {
            return new ValueTask<bool>(true);
        }

        if (id != -1 && _inboxView != null)
        {
            _focusItemId = id;
        }

        // Single-character keys are lowercased, so Ctrl+Alt+F and Ctrl+Alt+f both match. Named
        // keys such as ArrowUp are compared as given.
        switch (args.Key.Length == 1 ? args.Key.ToLower() : args.Key)
        {
            case "f" when args is {AltKey: true, CtrlKey: true}:
                ToggleSearchField();
                break;
            case "c" when args is {AltKey: true, CtrlKey: true}:
                ToggleCalendar();
                break;
            case "ArrowLeft" when args.CtrlKey:
                SwitchSort(false);
                break;
            case "ArrowRight" when args.CtrlKey:
                SwitchSort(true);
                break;
            case "ArrowUp" when args.CtrlKey:
                SwitchFocusedInboxItem(-1);
                break;
            case "ArrowDown" when args.CtrlKey:
                SwitchFocusedInboxItem(1);
                break;
            case "Escape":
                CloseDialog();
                break;
        }

        return new ValueTask<bool>(true);
    }

    /// <summary>
    /// The view model quits before the dialog is cancelled. Both the backdrop click and the Escape
    /// key come here.
    /// </summary>
    private void CloseDialog()
    {
        ComponentViewModel.Quit();
        MudDialog.Cancel();
    }

    /// <summary>
    /// Clears the text and refreshes the view state at once, without waiting for the debounce.
    /// </summary>
    private void ClearSearchField()
    {
        ComponentViewModel.SearchText = string.Empty;
        ComponentViewModel.ChangeViewState();
    }

    /// <summary>
    /// The search text is cleared on both opening and closing, and the view state is refreshed.
    /// _hasUserToggledSearch stays true afterwards, so InboxStarted no longer decides whether the
    /// panel is open.
    /// </summary>
    private async void ToggleSearchField()
    {
        _hasUserToggledSearch = true;
        _searchFieldOpen = !_searchFieldOpen;
        _hasFocused = false;
        ComponentViewModel.SearchText = string.Empty;
        ComponentViewModel.ChangeViewState();
        (MudDialog as IMudStateHasChanged)?.StateHasChanged();
        await InvokeAsync(StateHasChanged);
    }

    private void ReloadInboxes()
    {
        ComponentViewModel.Reload();
    }

    /// <summary>
    /// The MudDialog gets an extra refresh only at the Xs breakpoint when the size manager does not
    /// report mobile. The component re-renders on every size change.
    /// </summary>
    private void OnSizeChange(Breakpoint breakpoint)
    {
        if (breakpoint == Breakpoint.Xs && !SizeManager.IsMobile)
        {
            (MudDialog as IMudStateHasChanged)?.StateHasChanged();
        }

        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Flipping ShowCalendar also changes the calendar button's icon color on the next render.
    /// </summary>
    private void ToggleCalendar()
    {
        ComponentViewModel.ShowCalendar = !ComponentViewModel.ShowCalendar;
        ComponentViewModel.ChangeViewState();
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Does nothing until the InboxView has been captured and has a view model.
    /// </summary>
    public void SetInboxSort(InboxSortMode sortMode)
    {
        if (_inboxView is not {ViewModel: not null})
        {
            return;
        }

        _inboxView.SetInboxSortMode(sortMode);
    }

    /// <summary>
    /// The next mode comes from the current mode of the InboxView's view model. For example,
    /// Default goes to DateDescending when moving right, and Default or null goes to DateDescending
    /// when moving left.
    /// </summary>
    public void SwitchSort(bool right)
    {
        if (_inboxView is not {ViewModel: not null})
        {
            return;
        }

        _inboxView.SetInboxSortMode(right
            ? SwitchSortModeRight(_inboxView.ViewModel.SortMode)
            : SwitchSortModeLeft(_inboxView.ViewModel.SortMode));
    }

    /// <summary>
    /// The index wraps around. With 5 items, moving up from 1 gives 0, which becomes 5, and moving
    /// down from 5 gives 6, which becomes 1. With 0 items, moving down gives 1 and moving up gives
    /// 0.
    /// </summary>
    public void SwitchFocusedInboxItem(int value)
    {
        if (_inboxView == null)
        {
            return;
        }

        _focusItemId += value;
        if (_focusItemId < 1)
        {
            _focusItemId = _inboxView.TotalNumberOfInboxItems;
        }
        else if (_focusItemId > _inboxView.TotalNumberOfInboxItems)
        {
            _focusItemId = 1;
        }

        _inboxView.FocusItem(_focusItemId)
            .CatchAndLog();
    }

    /// <summary>
    /// Right: Default to DateDescending, DateDescending to Priority, DateAscending to Priority, and
    /// anything else, including Priority and null, to DateDescending.
    /// </summary>
    private static InboxSortMode SwitchSortModeRight(InboxSortMode? input) =>
        input switch
        {
            InboxSortMode.Default => InboxSortMode.DateDescending,
            InboxSortMode.DateDescending => InboxSortMode.Priority,
            InboxSortMode.DateAscending => InboxSortMode.Priority,
            _ => InboxSortMode.DateDescending
        };

    /// <summary>
    /// Left: Priority to DateDescending, DateDescending to Priority, DateAscending to Priority, and
    /// anything else, including Default and null, to DateDescending.
    /// </summary>
    private static InboxSortMode SwitchSortModeLeft(InboxSortMode? input) =>
        input switch
        {
            InboxSortMode.Priority => InboxSortMode.DateDescending,
            InboxSortMode.DateDescending => InboxSortMode.Priority,
            InboxSortMode.DateAscending => InboxSortMode.Priority,
            _ => InboxSortMode.DateDescending
        };

    /// <summary>
    /// Any property change on the view model re-renders both this component and the MudDialog on
    /// the dispatcher, because events may arrive from other threads.
    /// </summary>
    private async void StateChanged(object? _, EventArgs __)
    {
        await InvokeAsync(() =>
        {
            StateHasChanged();
            (MudDialog as IMudStateHasChanged)?.StateHasChanged();
        });
    }

    private async void TransitionedToLoginView(object? _, EventArgs __) =>
        await InvokeAsync(() => NavigationManager.NavigateToLogin());

    private async void StartExecution(object? _, TransitionedToExecutionViewEventArgs e) =>
        await InvokeAsync(() => NavigationManager.NavigateToExecution(e.ExecutionId));

    /// <summary>
    /// A close requested by the presenter goes through Cancel. Cancel closes with an Ok(true)
    /// result, whereas CloseDialog cancels the dialog.
    /// </summary>
    private void CloseInboxRequested(object? sender, EventArgs e) =>
        InvokeAsync(Cancel);

    /// <summary>
    /// The debounced callback is built once with the value 250 for ActionExtensions.Debounce. When
    /// it fires, it resets the focus index to 0 and refreshes the view state on the dispatcher,
    /// logging any failure.
    /// </summary>
    private void DebounceSearch()
    {
        _debounce ??= ActionExtensions.Debounce(() =>
        {
            InvokeAsync(() =>
            {
                _focusItemId = 0;
                ComponentViewModel.ChangeViewState();
            })
            .CatchAndLog();
        }, 250);

        _debounce();
    }

    private void Cancel()
    {
        MudDialog.Close(DialogResult.Ok(true));
    }

    /// <summary>
    /// Detaches the same five view model handlers that ResolveViewModel attached. It then releases
    /// the size subscription and the key listener only if they were set up, since disposal can
    /// happen before the first render.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        ComponentViewModel.PropertyChanged -= StateChanged;
        ComponentViewModel.TransitionedToLogin -= TransitionedToLoginView;
        ComponentViewModel.TransitionedToExecution -= StartExecution;
        ComponentViewModel.ClosedInbox -= CloseInboxRequested;
        ComponentViewModel.OnStarted -= InboxStarted;

        if (_token != null)
        {
            SizeManager.Unsubscribe(_token.Value);
        }

        if (_connectionId != null)
        {
            KeyEventService.Disconnect(_connectionId.Value);
        }

        _currentComponentReference?.Dispose();
        _currentComponentReference = null;
    }

    private DotNetObjectReference<InboxDialog>? _currentComponentReference;
}
