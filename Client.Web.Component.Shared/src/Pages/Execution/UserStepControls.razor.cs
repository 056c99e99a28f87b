/*
 * Shows a step's rows of controls in an infinite scroll that reveals a growing prefix of the rows
 * in batches, and picks one component for each control view model type. When Rows is assigned, the
 * setter stores the collection, may restore a saved row count from IUserStepState, and asks the
 * scroll component to load more. The scroll component then calls FetchRows, which moves the shared
 * _loaded counter forward by 30 rows, or to a one-shot _nextLoad target, capped at the row count.
 * OpenedSubTask saves _loaded so the same prefix can be restored later, and FocusControl loads
 * batches until the target row is included. Window size changes rebuild the scroll and re-render
 * the component; the size subscription is taken in OnInitialized and released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Client.Glossary;
using Client.ViewModels;
using Client.ViewModels.Controls;
using Client.ViewModels.Controls.Grid;
using Client.ViewModels.Controls.ListSelectionFullscreen;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Execution;

/// <summary>
/// Keeps per-instance paging state in its fields, so each step view has its own loaded count and
/// scroll reference.
/// </summary>
public class UserStepControls : ComponentBase, IDisposable 
{
    /// <summary>
    /// Count of leading rows already handed to the scroll. It starts at 0, is set only by
    /// FetchRows, is reset by ResetLoadedItems, and is saved by OpenedSubTask.
    /// </summary>
    private int _loaded;

    /// <summary>
    /// -1 means no target, so FetchRows uses the default step of 30. Any other value is a one-shot
    /// row count that FetchRows uses once and then resets to -1.
    /// </summary>
    private int _nextLoad = -1;

    /// <summary>
    /// Set by the reference callback passed in BuildRenderTree, so it stays null until the first
    /// render. That is why every use checks for null.
    /// </summary>
    private InfiniteScroll<RowViewModel> _scrollProvider = null!;

    private ResettableCollection<RowViewModel> _rows = new ResettableCollection<RowViewModel>();

    /// <summary>
    /// Subscription handle from SizeManager, kept so Dispose can unsubscribe. It stays null if
    /// OnInitialized never ran.
    /// </summary>
    private Guid? _token;

    /// <summary>
    /// Passed on only to ImageViewer controls.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public EventCallback<bool> ScrollbarVisibility { get; set; }

    [Inject]
    private WindowSizeManagerService SizeManager { get; set; } = null!;

    /// <summary>
    /// Stores a row count per step instance id. OpenedSubTask writes to it and the Rows setter
    /// reads from it.
    /// </summary>
    [Inject]
    private IUserStepState UserStepState { get; set; } = null!;

    [Parameter]
    [EditorRequired]
    public IControlLayout ControlLayout { get; set; } = null!;

    /// <summary>
    /// When null, the Rows setter skips the saved-count lookup. OpenedSubTask passes the value to
    /// UserStepState.Add as it is.
    /// </summary>
    [Parameter]
    public StepInstanceId? UserStepInstanceId { get; set; }

    /// <summary>
    /// Passed on only to CalendarDatePicker controls.
    /// </summary>
    [Parameter]
    public bool IsExpanded { get; set; }

    /// <summary>
    /// Assigning a new collection does not reset _loaded. The next fetch still continues from the
    /// previous count unless a saved count or ResetLoadedItems changes it.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public ResettableCollection<RowViewModel> Rows
    {
        get
        {
            return _rows;
        }
        set
        {
            _rows = value;
            // The && stops UserStepState.Get from being called without an id. A saved count
            // becomes the one-shot target. Example: a saved 75 makes the next FetchRows reveal the
            // first 75 rows (capped at the row count) instead of _loaded + 30.
            if (UserStepInstanceId.HasValue && UserStepState.Get(UserStepInstanceId).TryGetValue(out int storedLoad))
            {
                _nextLoad = storedLoad;
            }

            // Before the first render there is no scroll component yet, so the null-conditional
            // skips this call.
            _scrollProvider?.LoadMoreItems();
        }
    }

    /// <summary>
    /// Passed on only to CalendarDatePicker controls.
    /// </summary>
    [Parameter]
    public string UserStepContainerReference { get; set; } = string.Empty;

    /// <summary>
    /// Builds the markup by hand rather than from a template.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Sets up the infinite scroll. FetchRows supplies the items, each row is keyed by its
        // first control's ControlId, and the current row count is given as the total. Each row
        // gets a template, a wave skeleton is the placeholder, and a callback saves the created
        // scroll instance into _scrollProvider.
        __Blazor.Client.Web.Component.Shared.Pages.Execution.UserStepControls.TypeInference.CreateInfiniteScroll_0<RowViewModel>(__builder, 0, 1, 
        new ItemsProviderRequestDelegate<RowViewModel>(FetchRows)
        ,
        2, 
        (RowViewModel row) => 
        (object)row.First.ControlId
        ,
        3, 
        ((Collection<RowViewModel>)Rows).Count, 
        4, 
        (RowViewModel controlRow) => 
        new RenderFragment (
            (RenderTreeBuilder __builder2) => 
            {
                // Each control becomes one MudItem grid cell. Its xs width comes from the
                // control's column span, and its top padding depends on whether this row starts a
                // new group.
                foreach (ControlViewModel control in controlRow.Controls)
                {
                    __builder2.OpenComponent<MudItem>(5);
                    __builder2.AddComponentParameter(6, "xs", RuntimeHelpers.TypeCheck((int)(GetControlSpan(control.ColSpan))));
                    __builder2.AddComponentParameter(7, "Style", RuntimeHelpers.TypeCheck((string)(GetRowStyling(controlRow.Index))));
                    __builder2.AddComponentParameter(8, "Class", "userStepGridContainerItem");
                    // Picks the component by testing the view model type in order, and the first
                    // match wins. If one view model type derived from another, the earlier test
                    // would take it. A control that matches no test renders an empty cell.
                    __builder2.AddAttribute(9, "ChildContent", (RenderFragment)(
                        (RenderTreeBuilder __builder3) => 
                        {
                            if (control is HeaderViewModel vm)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.HeaderControl>(10);
                                __builder3.AddComponentParameter(11, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm));
                                __builder3.CloseComponent();
                            }
                            else if (control is StaticTextViewModel vm2)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.StaticText>(12);
                                __builder3.AddComponentParameter(13, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm2));
                                __builder3.CloseComponent();
                            }
                            else if (control is TextInputViewModel vm3)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.TextInputControl>(14);
                                __builder3.AddComponentParameter(15, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm3));
                                __builder3.CloseComponent();
                            }
                            else if (control is ImageViewerViewModel vm4)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.ImageViewer>(16);
                                __builder3.AddComponentParameter(17, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm4));
                                // Only the image viewer gets the scrollbar callback, wrapped with
                                // this component as the receiver.
                                __builder3.AddComponentParameter(18, "ScrollbarVisibility", RuntimeHelpers.TypeCheck<EventCallback<bool>>(EventCallback.Factory.Create<bool>((object)this, ScrollbarVisibility)));
                                __builder3.CloseComponent();
                            }
                            else if (control is SignatureViewModel vm5)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.Signature.SignatureControl>(19);
                                __builder3.AddComponentParameter(20, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm5));
                                __builder3.CloseComponent();
                            }
                            else if (control is FileGalleryButtonViewModel vm6)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.FileGalleryButtonControl>(21);
                                __builder3.AddComponentParameter(22, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm6));
                                __builder3.CloseComponent();
                            }
                            else if (control is FileGalleryCategoryViewModel vm7)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.FileGalleryCategoryControl>(23);
                                __builder3.AddComponentParameter(24, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm7));
                                __builder3.CloseComponent();
                            }
                            else if (control is FileGalleryFileViewModel vm8)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.FileGalleryFileControl>(25);
                                __builder3.AddComponentParameter(26, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm8));
                                __builder3.CloseComponent();
                            }
                            else if (control is FileGalleryHeaderViewModel vm9)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.FileGalleryHeaderControl>(27);
                                __builder3.AddComponentParameter(28, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm9));
                                __builder3.CloseComponent();
                            }
                            else if (control is CalendarBlurbsViewModel vm10)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.Calendar.CalendarBlurbs>(29);
                                __builder3.AddComponentParameter(30, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm10));
                                __builder3.CloseComponent();
                            }
                            else if (control is CalendarDatePickerViewModel vm11)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.Calendar.CalendarDatePicker>(31);
                                __builder3.AddComponentParameter(32, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm11));
                                // The calendar date picker is the only control that also gets the
                                // expanded flag and the container reference.
                                __builder3.AddComponentParameter(33, "IsExpanded", RuntimeHelpers.TypeCheck<bool>((bool)(IsExpanded)));
                                __builder3.AddComponentParameter(34, "UserStepContainerReference", RuntimeHelpers.TypeCheck<string>((string)(UserStepContainerReference)));
                                __builder3.CloseComponent();
                            }
                            else if (control is DatePickerViewModel vm12)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.DatePickerControl>(35);
                                __builder3.AddComponentParameter(36, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm12));
                                __builder3.CloseComponent();
                            }
                            else if (control is TimePickerViewModel vm13)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.TimePickerControl>(37);
                                __builder3.AddComponentParameter(38, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm13));
                                __builder3.CloseComponent();
                            }
                            else if (control is RecordFieldViewModel vm14)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.RecordField>(39);
                                __builder3.AddComponentParameter(40, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm14));
                                __builder3.CloseComponent();
                            }
                            else if (control is CameraViewModel vm15)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.CameraControl>(41);
                                __builder3.AddComponentParameter(42, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm15));
                                __builder3.CloseComponent();
                            }
                            else if (control is UserStepButtonViewModel vm16)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.UserStepButton>(43);
                                __builder3.AddComponentParameter(44, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm16));
                                __builder3.CloseComponent();
                            }
                            else if (control is CombinedUserStepButtonsViewModel vm17)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.CombinedUserStepButtons>(45);
                                __builder3.AddComponentParameter(46, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm17));
                                __builder3.CloseComponent();
                            }
                            else if (control is LinkViewModel vm18)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.LinkControl>(47);
                                __builder3.AddComponentParameter(48, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm18));
                                __builder3.CloseComponent();
                            }
                            else if (control is NumericViewModel vm19)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.NumericInputControl>(49);
                                __builder3.AddComponentParameter(50, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm19));
                                __builder3.CloseComponent();
                            }
                            else if (control is CheckBoxViewModel vm20)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.CheckBoxControl>(51);
                                __builder3.AddComponentParameter(52, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm20));
                                __builder3.CloseComponent();
                            }
                            else if (control is BinaryOptionViewModel vm21)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.BinaryControl>(53);
                                __builder3.AddComponentParameter(54, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm21));
                                __builder3.CloseComponent();
                            }
                            else if (control is GpsViewModel vm22)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.LocationControl>(55);
                                __builder3.AddComponentParameter(56, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm22));
                                __builder3.CloseComponent();
                            }
                            else if (control is ListPresentationPromptViewModel vm23)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.ListPresentationPromptControl>(57);
                                __builder3.AddComponentParameter(58, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm23));
                                __builder3.CloseComponent();
                            }
                            else if (control is ListPresentationCategoryViewModel vm24)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.ListPresentationCategoryControl>(59);
                                __builder3.AddComponentParameter(60, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm24));
                                __builder3.CloseComponent();
                            }
                            else if (control is ListPresentationItemViewModel vm25)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.ListPresentationItemControl>(61);
                                __builder3.AddComponentParameter(62, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm25));
                                __builder3.CloseComponent();
                            }
                            else if (control is ListSelectionChosenItemViewModel vm26)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.ListSelectionChosenItemControl>(63);
                                __builder3.AddComponentParameter(64, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm26));
                                __builder3.CloseComponent();
                            }
                            else if (control is ListSelectionDisclosureButtonViewModel vm27)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.ListSelectionDisclosureButtonControl>(65);
                                __builder3.AddComponentParameter(66, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm27));
                                __builder3.CloseComponent();
                            }
                            else if (control is ListSelectionPromptViewModel vm28)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.ListSelectionPromptControl>(67);
                                __builder3.AddComponentParameter(68, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm28));
                                __builder3.CloseComponent();
                            }
                            else if (control is ImageSelectionHeaderViewModel vm29)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.ImageSelectionHeaderControl>(69);
                                __builder3.AddComponentParameter(70, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm29));
                                __builder3.CloseComponent();
                            }
                            else if (control is ImageSelectionRowViewModel vm30)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.ImageSelectionRowControl>(71);
                                __builder3.AddComponentParameter(72, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm30));
                                __builder3.CloseComponent();
                            }
                            else if (control is GridTableViewModel vm31)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.Grid.DataGridControl>(73);
                                __builder3.AddComponentParameter(74, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm31));
                                __builder3.CloseComponent();
                            }
                            else if (control is MenuSelectionViewModel vm32)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.MenuSelectionControl>(75);
                                __builder3.AddComponentParameter(76, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm32));
                                __builder3.CloseComponent();
                            }
                            else if (control is ListSelectionListViewModel vm33)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.ListSelectionGroupedListControl>(77);
                                __builder3.AddComponentParameter(78, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm33));
                                __builder3.CloseComponent();
                            }
                            else if (control is GenericNoDataIndicatorViewModel vm34)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.NoDataControl>(79);
                                __builder3.AddComponentParameter(80, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm34));
                                __builder3.CloseComponent();
                            }
                            else if (control is ListPresentationListViewModel vm35)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.ListPresentationGroupedListControl>(81);
                                __builder3.AddComponentParameter(82, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm35));
                                __builder3.CloseComponent();
                            }
                            else if (control is SubTaskInlineErrandViewModel vm36)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.SubTaskInlineErrandControl>(83);
                                __builder3.AddComponentParameter(84, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm36));
                                __builder3.CloseComponent();
                            }
                            else if (control is SubTaskInlineHeaderViewModel vm37)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.SubTaskInlineHeaderControl>(85);
                                __builder3.AddComponentParameter(86, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm37));
                                __builder3.CloseComponent();
                            }
                            else if (control is SubTaskListItemViewModel vm38)
                            {
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.SubTaskListItemControl>(87);
                                __builder3.AddComponentParameter(88, "ViewModel", RuntimeHelpers.TypeCheck<ControlViewModel>((ControlViewModel)vm38));
                                // Opening a sub-task first calls OpenedSubTask, which saves how
                                // many rows are loaded so the view can come back to the same
                                // depth.
                                __builder3.AddComponentParameter(89, "OnOpen", RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create((object)this, OpenedSubTask)));
                                __builder3.CloseComponent();
                            }
                            else if (control is ExternalAppViewModel)
                            {
                                // External app launchers get a placeholder with a fixed name, and
                                // their view model is not passed on.
                                __builder3.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.UnsupportedControl>(90);
                                __builder3.AddComponentParameter(91, "ControlName", "External app launcher");
                                __builder3.CloseComponent();
                            }
                        }
                    ));
                    // Keys the cell by its view model instance, so Blazor keeps each control
                    // component paired with the same view model when rows before it are added or
                    // removed.
                    __builder2.SetKey((object)control);
                    __builder2.CloseComponent();
                }
            }
        ), 
        92, 
        new RenderFragment(
            (RenderTreeBuilder __builder2) => 
            {
                // Shown while rows are still pending.
                __builder2.OpenComponent<MudSkeleton>(93);
                __builder2.AddComponentParameter(94, "Animation", RuntimeHelpers.TypeCheck((Animation)(Animation.Wave)));
                __builder2.CloseComponent();
            }
        ), 95, 
        (InfiniteScroll<RowViewModel> __value) => 
        _scrollProvider = __value
        );
    }

    /// <summary>
    /// Returns the span unchanged. MudItem's xs works on a 12-column grid, so a span of 6 fills
    /// half a row.
    /// </summary>
    private int GetControlSpan(int colSpan)
    {
        return colSpan;
    }

    /// <summary>
    /// Subscribes before the first render so that breakpoint changes already reach OnSizeChange
    /// during the first layout.
    /// </summary>
    protected override void OnInitialized()
    {
        _token = SizeManager.Subscribe(OnSizeChange);
        base.OnInitialized();
    }

    /// <summary>
    /// Sets only _loaded back to 0, leaving _nextLoad as it is. With no target set, the next
    /// FetchRows returns just the first 30 rows again.
    /// </summary>
    public void ResetLoadedItems()
    {
        _loaded = 0;
    }

    /// <summary>
    /// Saves the current _loaded under this step's id. A later Rows assignment for the same id
    /// reads it back into _nextLoad.
    /// </summary>
    private void OpenedSubTask()
    {
        UserStepState.Add(UserStepInstanceId, _loaded);
    }

    /// <summary>
    /// Finds the first row that holds the control, comparing with Equals, and returns silently if
    /// no row does. While that row lies outside the loaded prefix, it sets _nextLoad to the row
    /// index + 1 and asks the scroll to load more. Example: the row index is 70 and _loaded is 30.
    /// _nextLoad becomes 71, FetchRows sets _loaded to 71, 70 &lt; 71 ends the loop, and the
    /// control takes focus.
    /// </summary>
    public async void FocusControl(FocusControlEventArgs focusControlEventArgs)
    {
        if (!Rows.FirstIndexOrNone((RowViewModel x) => x.Controls.Any((ControlViewModel c) => ((object)c).Equals(focusControlEventArgs.ControlViewModel))).TryGetValue(out var index))
        {
            return;
        }
        // Stops once every row is loaded, even if the index is still not below _loaded. If no
        // scroll exists, it stops at once and focus is still requested.
        while (index >= _loaded && _loaded != Rows.Count && _scrollProvider != null)
        {
            _nextLoad = index + 1;
            await _scrollProvider.LoadMoreItems();
        }

        focusControlEventArgs.ControlViewModel.TakeFocus();
    }

    /// <summary>
    /// The request argument is not used. The result is always the whole prefix of rows up to
    /// _loaded, not just the new batch. Example with 45 rows: 0 rows loaded gives 30, then 30 gives
    /// 60 capped to 45, then 45 gives 45, which returns none.
    /// </summary>
    private Task<IMaybe<IEnumerable<RowViewModel>>> FetchRows(InfiniteScrollingItemsProviderRequest request)
    {
        int loaded = _loaded;
        int nextLoaded = _loaded + 30;
        // A pending target replaces the default step and is cleared here, before the cap and the
        // equality test. So it is used up even when the call returns nothing.
        if (_nextLoad != -1)
        {
            nextLoaded = _nextLoad;
            _nextLoad = -1;
        }

        // Caps at the collection size, so Take never asks for more rows than exist. An empty
        // collection gives 0.
        if (((Collection<RowViewModel>)Rows).Count < nextLoaded)
        {
            nextLoaded = ((Collection<RowViewModel>)Rows).Count;
        }

        // When the count would not change (for example, everything is already loaded, or the
        // collection is empty), it returns none instead of repeating the same prefix.
        if (nextLoaded == loaded)
        {
            return Task.FromResult(Actually.No<IEnumerable<RowViewModel>>());
        }

        // Updated before the prefix is built, so Take uses the new count and FocusControl's loop
        // sees the larger value after its await.
        _loaded = nextLoaded;
        return Task.FromResult(((IEnumerable<RowViewModel>)Rows).Take(_loaded).ToSome());
    }

    /// <summary>
    /// Rows where ControlLayout says a new group starts get 24px of top padding, and all other rows
    /// get 12px. A null ControlLayout gives 12px. The !important is needed to override the padding
    /// MudItem applies itself.
    /// </summary>
    private string GetRowStyling(int index)
    {
        if (ControlLayout?.IsNewGroup(index) ?? false)
        {
            return "padding-top: 24px !important";
        }

        return "padding-top: 12px !important";
    }

    /// <summary>
    /// The breakpoint value is not used. Any size change rebuilds the scroll state and then
    /// re-renders. InvokeAsync puts StateHasChanged on the component's dispatcher, because the
    /// service may call this from outside the render context.
    /// </summary>
    private async void OnSizeChange(Breakpoint breakpoint)
    {
        if (_scrollProvider != null)
        {
            await _scrollProvider.ReInitialize();
        }

        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Unsubscribing stops the size service from calling OnSizeChange on a component that has been
    /// removed. Without a token there is nothing to release.
    /// </summary>
    public void Dispose()
    {
        if (_token.HasValue)
        {
            SizeManager.Unsubscribe(_token.Value);
        }
    }
}
