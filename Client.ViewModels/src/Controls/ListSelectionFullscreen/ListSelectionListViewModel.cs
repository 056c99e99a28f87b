/*
 * Binds a list-selection presenter to a bindable item collection. The constructor enrols the view
 * model and starts the presenter's initialize command; the presenter then calls back through the
 * IListSelectionListView members to set settings and items, replace the whole list, or replace a
 * range. Create wraps each category or row into an item view model whose click action focuses this
 * control before starting a presenter toggle command, and whose state is read back through
 * delegates. ChangeFilter sends filter text to the presenter.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.List;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.ViewModels.Controls.ListSelectionFullscreen;

public class ListSelectionListViewModel
    : ControlViewModel,
        IListSelectionListView
{
    /// <summary>
    /// Created once and never swapped; updates clear, extend or replace ranges inside it, so
    /// bindings to it stay attached.
    /// </summary>
    public ResettableCollection<ListSelectionFullscreenItemViewModel> Items { get; } = new();

    private readonly IListSelectionListPresenter _presenter;

    public ListSelectionListViewModel(
        IListSelectionListPresenter presenter,
        Action<IControlPresenter>? presenterGotFocus,
        Action? presenterGotBlurred
    )
        : base(presenter, presenterGotFocus, presenterGotBlurred)
    {
        _presenter = presenter;
        // Enrolment comes before the initialize command starts, so any callback that command makes
        // can reach this view.
        _presenter.Enrol(this);
        _presenter.OnInitialize.Start();
    }

    public int TotalAmount { get; private set; }
    public string Title { get; private set; }
    public bool AllowMulti { get; private set; }
    public bool MakeItemStyleSpace { get; private set; }
    public string SearchFilter { get; private set; }
    public bool ShouldTakeFocus { get; private set; }
    public IListSelectionStrings Strings { get; private set; }
    public bool ContainsImages { get; private set; }

    public event EventHandler Closed;

    public override T Accept<T>(IControlViewModelVisitor<T> visitor)
    {
        return visitor.Visit(this);
    }

    void IListSelectionListView.Initialize(
        string title,
        IEnumerable<Either<ListSelectionListCategory, ListSelectionListRow>> list,
        IListSelectionStrings strings,
        bool allowMulti,
        string searchFilter,
        bool makeItemStyleSpace,
        bool canUseCameraScanner,
        int totalAmount,
        bool takeFocus,
        bool containsImages,
        int currentVisibleAmountOfRows
    )
    {
        ShouldTakeFocus = takeFocus;
        TotalAmount = totalAmount;
        Title = title;
        Strings = strings;
        AllowMulti = allowMulti;
        MakeItemStyleSpace = makeItemStyleSpace;
        SearchFilter = searchFilter;
        ContainsImages = containsImages;
        // Items are appended rather than replaced, so calling Initialize twice would keep the
        // earlier entries; only Title raises a change notification here.
        Items.AddRange(list.Select(Create));
        RaisePropertyChanged(nameof(Title));
    }

    void IListSelectionListView.Close()
    {
        // Relays the presenter's close request to subscribers of Closed; with no subscriber
        // nothing happens.
        Closed?.Invoke(this, EventArgs.Empty);
    }

    public void UpdateBusyness(bool busy) { }

    /// <summary>
    /// Maps one presenter entry to an item view model. A category's click focuses this control,
    /// then starts the toggle-category command for cat.Category; a row's click focuses, then starts
    /// the toggle-selected command for row.Position. Collapsed and selected states are read through
    /// closures over the presenter's objects, so they reflect those objects at each read rather
    /// than a copy.
    /// </summary>
    private ListSelectionFullscreenItemViewModel Create(
        Either<ListSelectionListCategory, ListSelectionListRow> input
    )
    {
        return input.Match<ListSelectionFullscreenItemViewModel>(
            cat => new ListSelectionFullscreenCategoryViewModel(
                cat.Title,
                () =>
                {
                    FocusControl();
                    _presenter.OnToggleCategory.Start(cat.Category);
                },
                () => cat.IsCollapsed
            ),
            row => new ListSelectionFullscreenRowViewModel(
                row.LargeText,
                row.SmallText,
                row.Color,
                () => row.IsSelected,
                row.IsFirstInCategory,
                row.IconSource,
                row.FileIconSource,
                row.ContainsImages,
                () =>
                {
                    FocusControl();
                    _presenter.OnToggleSelected.Start(row.Position);
                }
            )
        );
    }

    /// <summary>
    /// Each row reads its selected state through its delegate, so only a change for Items is
    /// raised; position and selected are not used.
    /// </summary>
    void IListSelectionListView.UpdateItemSelectedness(
        ListSelectionPosition position,
        bool selected
    )
    {
        RaisePropertyChanged(nameof(Items));
    }

    /// <summary>
    /// Replaces every item. TotalAmount takes the visible row count here instead of the total given
    /// to Initialize, so filtering 200 rows down to 40 leaves TotalAmount at 40.
    /// </summary>
    void IListSelectionListView.UpdateList(
        IEnumerable<Either<ListSelectionListCategory, ListSelectionListRow>> list,
        string searchFilter,
        int currentVisibleAmountOfRows
    )
    {
        Items.Clear();
        Items.AddRange(list.Select(Create));
        SearchFilter = searchFilter;
        TotalAmount = currentVisibleAmountOfRows;
        RaisePropertyChanged(nameof(Items));
    }

    void IListSelectionListView.UpdateList(
        IEnumerable<Either<ListSelectionListCategory, ListSelectionListRow>> list,
        UpdateRange rangeToReplace
    )
    {
        // Hands ReplaceRange the range start, the count of old entries and the newly wrapped
        // entries; SearchFilter and TotalAmount keep their values.
        Items.ReplaceRange(rangeToReplace.Index, rangeToReplace.OldCount, list.Select(Create));
        RaisePropertyChanged(nameof(Items));
    }

    public void ChangeFilter(string filter)
    {
        // Forwards the text unchanged; SearchFilter itself only changes when the presenter calls
        // the full UpdateList.
        _presenter.OnChangeFilter.Start(filter);
    }
}
