using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Detail;
using ElbeRix.Flow.Client.Presenter.Values;

namespace Client.ViewModels.Controls.Grid;

/// <summary>
/// ViewModel for the GridDetailView.
/// </summary>
public class GridDetailViewModel : ViewModel, IGridDetailView
{
    private readonly IGridDetailPresenter _presenter;

    /// <param name="rowId">The identity of the row.</param>
    /// <param name="presenter">Instance of <see cref="IGridDetailPresenter"/> to use
    /// as the engine for all operations here.</param>
    public GridDetailViewModel(GridRowId rowId, IGridDetailPresenter presenter)
    {
        _presenter = presenter;
        RowId = rowId;
        // Enrol must precede OnInitialize so the presenter's Initialize call reaches this view.
        _presenter.Enrol(this);
        _presenter.OnInitialize.Start();
    }

    public List<GridDetailCellViewModel>? ColumnViewModels { get; private set; }

    /// <summary>
    /// False until Initialize has built the columns, and while any cell is still waiting on its
    /// presenter; an empty column list counts as initialized.
    /// </summary>
    public bool IsInitialized => ColumnViewModels?.All(model => model.IsInitialized) == true;

    public event EventHandler? OnCloseView;

    public GridRowId RowId { get; }

    public bool IsNew { get; private set; }

    public string Title { get; private set; } = null!;

    /// <summary>
    /// Extra action to invoke during the property notification
    /// on this ViewModel. Side-effecting, to allow hooking
    /// in extra updates to UI if needed outside of the generic
    /// model, and to maintain statelessness of main
    /// type's properties.
    /// </summary>
    public Action? ExtraInvokeOnChildCellModelUpdate { get; init; }

    public void Initialize(IEnumerable<IGridCellSelector> cellSelectors, bool isNew, string titleText,
        bool hasPrevious, bool hasNext, bool isDeletable, bool isBusy, ColorCode buttonColorCode)
    {
        GridDetailViewModelMapper mapper = new GridDetailViewModelMapper();

        Title = titleText;
        IsNew = isNew;

        // Each selector picks its cell type through the mapper; every cell gets a hook that
        // re-raises change here so presenter updates to a cell refresh the whole editor.
        ColumnViewModels = cellSelectors.Select(cs =>
        {
            GridDetailCellViewModel viewModel = cs.Select(mapper);
            viewModel.PropertyChangedAction = () =>
            {
                // Raised under a name that is not a property of this type, as a general signal to
                // the screen.
                RaisePropertyChanged("GridCellModel");
                ExtraInvokeOnChildCellModelUpdate?.Invoke();
            };

            return viewModel;
        }).ToList();

        RaisePropertyChanged(nameof(ColumnViewModels));

        // Invoked once after all cells exist, since cells that finished initializing during
        // construction fired before the list was assigned.
        ExtraInvokeOnChildCellModelUpdate?.Invoke();
    }

    public void Close() => OnCloseView?.Invoke(this, EventArgs.Empty);

    public void SaveRow() => _presenter.OnAccept.Start();

    public void DeleteRow() => _presenter.OnDelete.Start();

    public void Update(GridDetailMovement movement, IEnumerable<IGridCellSelector> cellSelectors, bool isNew,
        string titleText, bool hasPrevious, bool hasNext, bool isDeletable, bool isBusy)
    {
    }

    public void UpdateBusyness(bool busy) => SetLoadMaskBusyness(busy);
}
