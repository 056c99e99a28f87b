using System;
using System.Collections.Generic;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Record;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;

namespace Client.ViewModels.Controls.Grid;

/// <summary>
/// ViewModel for the GridRecordView. This is the minified, non-columnar embedding of
/// the grid, showing the fields of a single record.
/// </summary>
public class GridRecordViewModel: ControlViewModel, IGridRecordView
{
    /// <summary>
    /// Starts with no colour so the view can read it before Initialize runs.
    /// </summary>
    public IMaybe<ColorCode> RowColor { get; private set; } = Actually.No<ColorCode>();

    public GridRecordViewModel(IGridRecordPresenter presenter, Action<IControlPresenter> presenterGotFocus) :
        base(presenter, presenterGotFocus)
    {
        // Enrol before OnInitialize so the presenter's Initialize call reaches this view.
        presenter.Enrol(this);
        presenter.OnInitialize.Start();
    }

    /// <summary>
    /// Gets the list of fields and values to display
    /// for the currently selected record.
    /// </summary>
    public IReadOnlyList<(string title, string value, IMaybe<ColorCode> color)>? Fields { get; private set; }

    /// <summary>
    /// Gets whether the record is selectable.
    /// </summary>
    public bool IsSelectable { get; private set; }

    /// <summary>
    /// Gets whether the record is selected.
    /// </summary>
    public bool IsSelected { get; private set; }

    /// <summary>
    /// Gets whether the record is editable by the user.
    /// </summary>
    public bool IsEditable { get; private set; }

    public override T Accept<T>(IControlViewModelVisitor<T> visitor) => visitor.Visit(this);

    /// <summary>
    /// Sets values without notifying; only selection changes are raised to the screen afterwards.
    /// </summary>
    public void Initialize(IMaybe<ColorCode> rowColor, IReadOnlyList<(string title, string value, IMaybe<ColorCode> color)> fields,
        bool isSelectable, bool isSelected, bool isEditable)
    {
        RowColor = rowColor;
        Fields = fields;
        IsSelectable = isSelectable;
        IsSelected = isSelected;
        IsEditable = isEditable;
    }

    /// <summary>
    /// Called by the presenter when selection changes elsewhere, keeping the record display in
    /// step.
    /// </summary>
    public void UpdateSelectedness(bool isSelected)
    {
        IsSelected = isSelected;
        RaisePropertyChanged(nameof(IsSelected));
    }
}
