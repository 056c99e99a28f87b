/*
 * View models for two kinds of grid detail cell: a free-text cell and a cell that picks one entry
 * from a list of strings. Each one enrols itself with its presenter and starts the presenter's
 * initialize action in its constructor. Initialize then fills in the title and value. When the
 * user edits the text or picks an item, the view model forwards that change to the matching
 * presenter action. Values set by Initialize or Update are written to the backing fields directly,
 * so they are not reported back to the presenter as user changes.
 */
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.Text;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.ValueList;

namespace Client.ViewModels.Controls.Grid;

public class GridTextCellViewModel : GridDetailCellViewModel, IGridTextCellView
{
    private readonly IGridTextCellPresenter _presenter;
    public string Title { get; private set; }

    public GridTextCellViewModel(IGridTextCellPresenter presenter)
    {
        _presenter = presenter;
        // Enrol comes before starting OnInitialize, so the view is already registered with the
        // presenter when the initialize action starts.
        _presenter.Enrol(this);
        _presenter.OnInitialize.Start();
    }

    /// <summary>
    /// Writes the backing field rather than TextValue, so the incoming value is not echoed to the
    /// presenter through OnChangeValue.
    /// </summary>
    public void Initialize(string title, string value)
    {
        Title = title;
        _value = value;
        RaisePropertyChanged(nameof(TextValue));
        CompleteInitialization();
    }

    private string _value = string.Empty;

    public string TextValue
    {
        get => _value;
        // Every assignment from the view is forwarded to the presenter, including one that repeats
        // the current text.
        set
        {
            _value = value;
            _presenter.OnChangeValue.Start(_value);
        }
    }
}

public class GridValueListCellViewModel : GridDetailCellViewModel, IGridValueListCellView
{
    /// <summary>
    /// Pairs a display string with its position in the source list; the index is what travels back
    /// to the presenter.
    /// </summary>
    public class ListItem(string value, int index) : IMenuSelectionItemIndex
    {
        public string Value { get; } = value;
        public int Index { get; } = index;

        public int GetIndex()
        {
            return Index;
        }
    }

    private ListItem? _selectedItem;
    private readonly IGridValueListCellPresenter _presenter;
    public List<ListItem> Items { get; private set; }
    public string Title { get; private set; }

    public GridValueListCellViewModel(IGridValueListCellPresenter presenter)
    {
        _presenter = presenter;
        _presenter.Enrol(this);
        _presenter.OnInitialize.Start();
    }

    public void Initialize(string title, IReadOnlyList<string> items, int selectedIndex)
    {
        Title = title;
        CreateItems(items, selectedIndex);
        RaisePropertyChanged(nameof(Title));
        CompleteInitialization();
    }

    public ListItem? SelectedItem
    {
        get => _selectedItem;
        set
        {
            // Clearing the selection to null is stored but not reported; only a real item sends
            // its index to the presenter.
            _selectedItem = value;
            if (value != null) _presenter.OnSelectedIndex.Start(value.Index);
        }
    }

    public void Update(IReadOnlyList<string> items, int selectedIndex)
    {
        CreateItems(items, selectedIndex);
        PropertyChangedAction();
    }

    /// <summary>
    /// Rebuilds Items with positions 0..n-1 and selects the item at selectedIndex, or nothing when
    /// the index is out of range. For example, with items ["a","b"], an index of 1 selects "b",
    /// while 2 or -1 leave no selection. It sets _selectedItem directly, so the presenter is not
    /// told.
    /// </summary>
    private void CreateItems(IReadOnlyCollection<string> items, int selectedIndex)
    {
        Items = items.Select((item, index) => new ListItem(item, index)).ToList();
        _selectedItem = items.Count > selectedIndex && selectedIndex >= 0
            ? Items[selectedIndex]
            : null;
        RaisePropertyChanged(nameof(Items));
    }
}
