/*
 * Checkbox detail cell that enrols with its presenter and starts the presenter's initialization in
 * the constructor. Initialize sets the title and state and marks the cell initialized. When the
 * user sets IsChecked, the new state goes back to the presenter.
 */
using System;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.Checkbox;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace Client.ViewModels.Controls.Grid;

/// <summary>
/// Boolean grid cell — checkbox with a leading title.
/// </summary>
public class GridCheckboxViewModel: GridDetailCellViewModel, IGridCheckboxCellView
{
    public string Title { get; private set; } = null!;

    private bool _isChecked;

    private readonly IGridCheckboxCellPresenter _presenter;

    public GridCheckboxViewModel(IGridCheckboxCellPresenter presenter)
    {
        _presenter = presenter;
        _presenter.Enrol(this);
        _presenter.OnInitialize.Start();
    }

    /// <summary>
    /// Gets or sets whether the checkbox is checked or not.
    /// </summary>
    public bool IsChecked
    {
        get => _isChecked;
        set
        {
            _isChecked = value;
            _presenter.OnChangeValue.Start(_isChecked);

            RaisePropertyChanged(nameof(IsChecked));
        }
    }

    public void Initialize(string title, bool isChecked)
    {
        Title = title;
        // Writes the field instead of IsChecked, so loading the state does not report a change to
        // the presenter.
        _isChecked = isChecked;
        RaisePropertyChanged(nameof(IsChecked));

        CompleteInitialization();
    }
}
