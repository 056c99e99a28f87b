/*
 * Numeric detail cell that enrols with its presenter and starts its initialization. Initialize
 * loads the title and value and marks the cell initialized. Setting Value passes the new value to
 * the presenter.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.Numeric;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace Client.ViewModels.Controls.Grid;

/// <summary>
/// Numeric grid cell — shows a text title and a text box with right aligned numbers.
/// </summary>
public class GridNumericViewModel: GridDetailCellViewModel, IGridNumericCellView
{
    public string Title { get; private set; } = null!;

    private decimal? _value;

    private readonly IGridNumericCellPresenter _presenter;

    public GridNumericViewModel(IGridNumericCellPresenter presenter)
    {
        _presenter = presenter;
        _presenter.Enrol(this);
        _presenter.OnInitialize.Start();
    }

    public void Initialize(string title, decimal? value)
    {
        Title = title;
        // Writes the field so that loading does not report a change to the presenter.
        _value = value;
        RaisePropertyChanged(nameof(Value));

        CompleteInitialization();
    }

    public decimal? Value
    {
        get => _value;
        set
        {
            // Unlike the checkbox cell, raises no property change here.
            _value = value;
            _presenter.OnChangeValue.Start(_value);
        }
    }
}
