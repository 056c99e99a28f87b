/*
 * Renders an inbox panel made of a busy overlay, an optional two-month day picker, a placeholder
 * list shown while tasks refresh, an empty-state message, and a focus-trapped list of task rows
 * with category dividers. The render tree is built by hand, and each sequence number appears at
 * exactly one place across the helper methods. OnInitializedAsync subscribes to the view model's
 * PropertyChanged and Dispose unsubscribes. Notifications keep the local Date in step with
 * ViewModel.SelectDay. Calendar picks, sort-mode changes and opening the calendar write to the
 * view model and then call ChangeViewState.
 */
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Components.CustomDatePicker;
using Client.Web.Component.Shared.Models;
using Client.Web.Component.Shared.Services;
using global::ElbeRix.Flow.Client.Presenter;
using global::ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using System.ComponentModel;
using System.Globalization;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Home;

public class InboxView : ComponentBase, IDisposable
{
    /// <summary>
    /// Passed as both DisplayMonths and MaxMonthColumns, so the picker lays out two months and
    /// allows up to two month columns.
    /// </summary>
    private const int VisibleMonths = 2;
    private const string InboxPanel = "inboxPanel";

    [Inject]
    private IInboxStrings InboxStrings { get; set; } = null!;

    [Inject]
    private FocusManager FocusManager { get; set; } = null!;

    [Parameter]
    [EditorRequired]
    public ViewModels.InboxViewModel ViewModel { get; set; } = null!;

    /// <summary>
    /// The day the picker shows as selected. It stays null until initialization and mirrors
    /// ViewModel.SelectDay, except that a default SelectDay is shown as today.
    /// </summary>
    private DateTime? Date { get; set; } = null;

    /// <summary>
    /// Written while RenderInboxItems walks the items, so it holds a task count only after a render
    /// has run.
    /// </summary>
    public int TotalNumberOfInboxItems { get; set; }

    /// <summary>
    /// Shared by the rendered rows and FocusItem so both produce the same element id; the third
    /// task row, for example, gets "inbox-list-item-3".
    /// </summary>
    private static string ListItemIndexId(int id) => $"inbox-list-item-{id}";

    [Parameter]
    public Action CloseAction { get; set; } = Fun.Nop;

    /// <summary>
    /// Reports busy while no view model is bound yet, so the overlay covers the empty component.
    /// </summary>
    private bool IsBusy => ViewModel == null || ViewModel.IsBusy;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The overlay is emitted before the null check so it still renders when ViewModel is
        // missing.
        builder.OpenComponent<ProgressOverlay>(0);
        builder.AddComponentParameter(1, "IsBusy", IsBusy);
        builder.CloseComponent();

        if (ViewModel is null)
        {
            return;
        }

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "inboxMessageContainer");
        builder.AddAttribute(4, "id", InboxPanel);

        builder.OpenComponent<MudExpansionPanels>(5);
        builder.AddComponentParameter(6, "Elevation", 0);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderCalendarPanel);
        builder.CloseComponent();

        builder.AddMarkupContent(29, "\r\n        ");

        builder.OpenElement(30, "div");
        // While refreshing, the class becomes "skeletonContainer loading". Both the placeholder
        // list and the real list are emitted below, and the class alone distinguishes the two
        // states.
        builder.AddAttribute(31, "class", "skeletonContainer" + (ViewModel.IsRefreshingTasks ? " loading" : ""));

        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "skeletonContainerSkeleton");
        builder.OpenComponent<MudList<string>>(34);
        builder.AddComponentParameter(35, "ReadOnly", true);
        builder.AddComponentParameter(36, "Dense", true);
        builder.AddComponentParameter(37, "Disabled", true);
        builder.AddAttribute(38, "ChildContent", (RenderFragment)RenderSkeletons);
        builder.CloseComponent();
        builder.CloseElement();

        // Items.Any() counts category entries too, so an item list made only of dividers does not
        // show the no-tasks text.
        if (!ViewModel.IsRefreshingTasks && !ViewModel.Items.Any())
        {
            builder.OpenComponent<MudText>(73);
            // With the calendar collapsed the message gets the extraTopMargin class; see
            // GetInboxEmptyTaskListInfoClass.
            builder.AddComponentParameter(74, "Class", GetInboxEmptyTaskListInfoClass(ViewModel.ShowCalendar));
            builder.AddAttribute(75, "ChildContent", (RenderFragment)(content => content.AddContent(76, InboxStrings.NoTasksInfo)));
            builder.CloseComponent();
        }

        builder.OpenElement(77, "div");
        builder.AddAttribute(78, "class", "skeletonContainerContent");
        builder.OpenComponent<MudFocusTrap>(79);
        builder.AddAttribute(80, "ChildContent", (RenderFragment)RenderInboxList);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderCalendarPanel(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudExpansionPanel>(8);
        builder.AddComponentParameter(9, "HideIcon", true);
        // The panel's expansion follows ShowCalendar on every render instead of keeping its own
        // toggle state.
        builder.AddComponentParameter(10, "Expanded", ViewModel.ShowCalendar);
        builder.AddComponentParameter(11, "Class", "inboxDatePickerPanel");
        builder.AddAttribute(12, "ChildContent", (RenderFragment)RenderCalendar);
        builder.CloseComponent();
    }

    private void RenderCalendar(RenderTreeBuilder builder)
    {
        // The panel body stays empty when the calendar is hidden or no calendar data is available
        // yet.
        if (!ViewModel.ShowCalendar)
        {
            return;
        }

        var calendarInfo = ViewModel.CalenderInfo;
        if (calendarInfo is null)
        {
            return;
        }

        builder.OpenComponent<global::Client.Web.Component.Shared.Components.CustomDatePicker.MudDatePicker>(13);
        builder.AddComponentParameter(14, "PickerVariant", PickerVariant.Static);
        builder.AddComponentParameter(15, "data-test", "calendar");
        builder.AddComponentParameter(16, "Date", Date);
        builder.AddComponentParameter(17, "ShowWeekNumbers", true);
        builder.AddComponentParameter(18, "Rounded", true);
        builder.AddComponentParameter(19, "Margin", Margin.Dense);
        builder.AddComponentParameter(20, "DisplayMonths", VisibleMonths);
        builder.AddComponentParameter(21, "MaxMonthColumns", (int?)VisibleMonths);
        builder.AddComponentParameter(22, "DisableToolbar", true);
        builder.AddComponentParameter(23, "FirstDayOfWeek", (DayOfWeek?)DayOfWeek.Monday);
        // Days for which calendarInfo reports content get the underline class; every other day
        // gets no extra class.
        builder.AddComponentParameter(24, "AdditionalDateClassesFunc",
            new Func<DateTime, string>(date => IsDayReadonly(calendarInfo.HasContentOnDate(date))));
        // Date == date is a lifted comparison, so while Date is null no day counts as selected.
        builder.AddComponentParameter(25, "AdditionalDateStylesFunc",
            new Func<DateTime, Tuple<string, string>>(date => GetDayColors(Date == date, calendarInfo.HasContentOnDate(date))));
        builder.AddComponentParameter(26, "Class", "calendarDatePicker");
        // A pick goes through FilterByCalendar, which updates both the local Date and the view
        // model.
        builder.AddComponentParameter(27, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, FilterByCalendar));
        builder.AddComponentParameter(28, "Culture", CultureInfo.CurrentCulture);
        builder.CloseComponent();
    }

    private void RenderSkeletons(RenderTreeBuilder builder)
    {
        // The divider placeholder is added only in the Date and Workflow sort modes; other modes
        // get plain placeholder rows.
        if (ViewModel.SortMode is InboxSortMode.Date or InboxSortMode.Workflow)
        {
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "inboxCategoryDivider");
            builder.OpenComponent<MudSkeleton>(41);
            builder.AddComponentParameter(42, "Style", "border-radius: 4px");
            builder.AddComponentParameter(43, "SkeletonType", SkeletonType.Text);
            builder.AddComponentParameter(44, "Width", "64px");
            builder.AddComponentParameter(45, "Height", "20px");
            builder.CloseComponent();
            builder.CloseElement();
        }

        // Five placeholder rows are drawn. Reusing the same sequence numbers inside the loop is
        // how Blazor expects repeated content to be built.
        for (int i = 0; i < 5; i++)
        {
            builder.OpenComponent<MudListItem<string>>(46);
            builder.AddComponentParameter(47, "tabindex", "-1");
            builder.AddComponentParameter(48, "Class", "inboxDialogSkeletonListItemContainer");
            builder.AddComponentParameter(49, "ChildContent", (RenderFragment)RenderSkeletonItem);
            builder.CloseComponent();
        }
    }

    private void RenderSkeletonItem(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(50);
        builder.AddComponentParameter(51, "Elevation", 0);
        builder.AddComponentParameter(52, "Class", "inboxDialogSkeletonListItem");
        builder.AddAttribute(53, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudSkeleton>(54);
            paper.AddComponentParameter(55, "SkeletonType", SkeletonType.Circle);
            paper.AddComponentParameter(56, "Width", "40px");
            paper.AddComponentParameter(57, "Height", "40px");
            paper.AddComponentParameter(58, "Animation", Animation.Pulse);
            paper.CloseComponent();
            paper.AddMarkupContent(59, "\r\n                                ");
            paper.OpenElement(60, "div");
            paper.AddAttribute(61, "style", "display: flex; flex-direction: column;");
            paper.OpenComponent<MudSkeleton>(62);
            paper.AddComponentParameter(63, "Width", "128px");
            paper.AddComponentParameter(64, "Height", "24px");
            paper.AddComponentParameter(65, "Animation", Animation.Pulse);
            paper.AddComponentParameter(66, "SkeletonType", SkeletonType.Text);
            paper.CloseComponent();
            paper.AddMarkupContent(67, "\r\n                                    ");
            paper.OpenComponent<MudSkeleton>(68);
            paper.AddComponentParameter(69, "Width", "256px");
            paper.AddComponentParameter(70, "Height", "20px");
            paper.AddComponentParameter(71, "Animation", Animation.Pulse);
            paper.AddComponentParameter(72, "SkeletonType", SkeletonType.Text);
            paper.CloseComponent();
            paper.CloseElement();
        }));
        builder.CloseComponent();
    }

    private void RenderInboxList(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudList<ViewModels.InboxItemViewModel>>(81);
        builder.AddComponentParameter(82, "ReadOnly", false);
        builder.AddComponentParameter(83, "Dense", true);
        builder.AddAttribute(84, "ChildContent", (RenderFragment)RenderInboxItems);
        builder.CloseComponent();
    }

    private void RenderInboxItems(RenderTreeBuilder builder)
    {
        // Only task entries advance the counter, so ids are 1-based positions among tasks. For
        // example, items [category, task, category, task] produce ids 1 and 2.
        int taskCount = 0;
        foreach (var item in ViewModel.Items)
        {
            if (item.IsTask)
            {
                taskCount++;
                // Copies the counter into a local before it is used for this row's id.
                int index = taskCount;
                TotalNumberOfInboxItems = taskCount;

                builder.OpenComponent<Components.InboxListItem>(85);
                builder.AddComponentParameter(86, "IndexId", ListItemIndexId(index));
                // Binds Click on this particular item, so each row invokes its own item.
                builder.AddComponentParameter(87, "OnClick", new Action(item.Click));
                builder.AddComponentParameter(88, "Icon", ViewModel.InboxIcon);
                builder.AddComponentParameter(89, "Color", item.Color);
                builder.AddComponentParameter(90, "Title", item.Title);
                builder.AddComponentParameter(91, "Description", item.Description);
                builder.AddComponentParameter(92, "IsPaused", item.IsPaused);
                builder.AddComponentParameter(93, "IsStarred", false);
                builder.AddComponentParameter(94, "IsImportant", item.IsImportant);
                builder.AddComponentParameter(95, "HasExpiredData", ViewModel.HasExpiredData);
                builder.CloseComponent();
            }
            else if (item.IsCategory)
            {
                builder.OpenElement(96, "div");
                builder.AddAttribute(97, "class", "inboxCategoryDivider");
                // A category with empty text still renders the divider, just without a paragraph.
                if (item.Text != string.Empty)
                {
                    builder.OpenElement(98, "p");
                    builder.AddContent(99, item.Text);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }
    }

    protected override Task OnInitializedAsync()
    {
        if(ViewModel is not null)
        {
            // Subscribing here lets view model changes re-render the component; Dispose removes
            // the handler.
            ViewModel!.PropertyChanged += OnPropertyChanged;
             // A default SelectDay (DateTime.MinValue) means no day has been chosen, so the picker
             // shows today instead.
             Date = ViewModel.SelectDay == default ? DateTime.Today : ViewModel.SelectDay;
        }
        return base.OnInitializedAsync();
    }

    /// <summary>
    /// The handler is async void to match the event signature. InvokeAsync runs the body on the
    /// renderer's dispatcher, because the event may be raised from another thread.
    /// </summary>
    private async void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        await InvokeAsync(() =>
        {
            if(ViewModel is not null)
            {
                // A null or empty PropertyName signals that all properties may have changed, so
                // Date is resynchronised in that case as well.
                if(string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == nameof(ViewModel.SelectDay))
                {
                    Date = ViewModel.SelectDay == default ? DateTime.Today : ViewModel.SelectDay;
                }
                
                // When the calendar is opened and no day is selected yet, the view model is seeded
                // with the shown date (or today) so its filtering matches what the picker
                // highlights.
                if(e.PropertyName == nameof(ViewModel.ShowCalendar) && ViewModel.ShowCalendar)
                {
                    if (ViewModel.SelectDay == default)
                    {
                        ViewModel.SelectDay = Date ?? DateTime.Today;
                        ViewModel.ChangeViewState();
                    }
                }
            }

            // Runs for every notification, even when ViewModel is null.
            StateHasChanged();
        });
    }

    /// <summary>
    /// Callable by a parent component. It does nothing while no view model is bound.
    /// </summary>
    public void SetInboxSortMode(InboxSortMode mode)
    {
        if (ViewModel is not null)
        {
            ViewModel.SortMode = mode;
            ViewModel.ChangeViewState();
        }
    }

    /// <summary>
    /// Uses the same 1-based task numbering as the rendered rows, so FocusItem(1) targets the first
    /// task.
    /// </summary>
    public async Task FocusItem(int index)
    {
        await FocusManager.FocusElement(ListItemIndexId(index));
    }

    /// <summary>
    /// Clearing the picker leaves Date null while SelectDay falls back to today, so no day is
    /// highlighted even though the view model filters on today.
    /// </summary>
    private void FilterByCalendar(DateTime? calendarDay)
    {
        Date = calendarDay;

        if(ViewModel is not null)
        {
            ViewModel.SelectDay = calendarDay ?? DateTime.Today;

            ViewModel.ChangeViewState();
        }
    }

    /// <summary>
    /// For example, showCalendar false yields "inboxEmptyTaskListInfo extraTopMargin", and true
    /// yields just "inboxEmptyTaskListInfo".
    /// </summary>
    private static string GetInboxEmptyTaskListInfoClass(bool showCalendar) =>
        $"inboxEmptyTaskListInfo{(!showCalendar ? " extraTopMargin" : string.Empty)}";

    /// <summary>
    /// Returns a pair of style values for a day whose first element is always empty. Days without
    /// content get an empty second value, days with content get "#0B64F4", and the selected day
    /// with content gets "#FFFFFF".
    /// </summary>
    private Tuple<string, string> GetDayColors(bool isSelectedDate, bool hasContentOnDate)
    {
        if (!hasContentOnDate)
        {
            return new Tuple<string, string>(string.Empty, string.Empty);
        }
        else if (!isSelectedDate)
        {
            return new Tuple<string, string>(string.Empty, "#0B64F4");
        }
        else
        {
            return new Tuple<string, string>(string.Empty, "#FFFFFF");
        }
    }

    /// <summary>
    /// Returns "calendarUnderline" for days that have content and an empty class otherwise.
    /// </summary>
    private string IsDayReadonly(bool hasContentOnDate)
    {
        if (!hasContentOnDate) return string.Empty;

        return "calendarUnderline";
    }

    /// <summary>
    /// Unsubscribing stops the view model from holding a reference to this component and from
    /// calling into it after removal.
    /// </summary>
    public void Dispose()
    {
        if(ViewModel is not null)
        {
            ViewModel.PropertyChanged -= OnPropertyChanged;
        }
    }
};
