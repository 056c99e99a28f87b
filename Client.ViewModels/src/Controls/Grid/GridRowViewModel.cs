using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;

namespace Client.ViewModels.Controls.Grid;

/// <summary>
/// View model for a row of data in a <see cref="GridTableControlViewModel"/>.
/// </summary>
public class GridRowViewModel: ViewModel, IEquatable<GridRowViewModel>
{
    /// <summary>
    /// Selection state lives outside the row and is read through this delegate, so rebuilding rows
    /// keeps it.
    /// </summary>
    private readonly Func<bool> _isSelected;
    private readonly Action<GridRowId, bool> _selectAction;

    private readonly bool _isDeletable;

    private readonly bool _isSelectable;

    public GridRowViewModel(IEnumerable<GridCellViewModel> cells, GridRowId rowId,
        Func<bool> isSelected, Action<GridRowId, bool> selectAction,
        bool isDeletable, bool isSelectable, bool isReadOnly)
    {
        RowId = rowId;
        Cells = cells.ToList();
        _isSelected = isSelected;
        _selectAction = selectAction;
        _isDeletable = isDeletable;
        _isSelectable = isSelectable;
        IsReadOnly = isReadOnly;
    }

    public List<GridCellViewModel> Cells { get; }

    /// <summary>
    /// Gets the identity of the row. This is required to help manage
    /// a lot of visibility around things like selection, detail and so on.
    /// </summary>
    public GridRowId RowId { get; }

    public bool IsReadOnly { get; }

    public bool IsSelected
    {
        get => _isSelected();
        set
        {
            // The selection change goes to the owner by row id; the getter then reflects whatever
            // the owner stored.
            _selectAction(RowId, value);
            RaisePropertyChanged(nameof(IsSelected));
        }
    }

    /// <summary>
    /// Deletable rows are selectable too, since deletion acts on the selection.
    /// </summary>
    public bool IsSelectable() => _isSelectable || _isDeletable;

    /// <summary>
    /// Rows are equal by identity alone, so a rebuilt row with new cells matches its earlier
    /// instance in lists and sets.
    /// </summary>
    public bool Equals(GridRowViewModel? other)
    {
        if (other is null)
            return false;

        return RowId.Equals(other.RowId);
    }

    public override bool Equals(object? obj)
    {
        return Equals(obj as GridRowViewModel);
    }

    /// <summary>
    /// Must stay consistent with Equals, which compares only RowId.
    /// </summary>
    public override int GetHashCode() => RowId.GetHashCode();
}
