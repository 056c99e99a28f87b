/*
 * Builds the detail-cell view model for each kind of grid cell presenter and serves as the mapper
 * passed to a cell selector's Select. Each call creates a new instance. The checkbox, numeric and
 * static view models shown enrol with their presenter in the constructor and start its
 * initialization, so mapping has that effect as well.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.Checkbox;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.Computed;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.Numeric;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.Text;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.ValueList;

namespace Client.ViewModels.Controls.Grid;

public class GridDetailViewModelMapper : IGridCellMapper<GridDetailCellViewModel>
{
    public GridDetailCellViewModel CheckBoxCell(IGridCheckboxCellPresenter presenter) => new GridCheckboxViewModel(presenter);

    public GridDetailCellViewModel NumericCell(IGridNumericCellPresenter presenter) => new GridNumericViewModel(presenter);

    public GridDetailCellViewModel StaticCell(IGridStaticCellPresenter presenter) => new GridStaticCellViewModel(presenter);

    public GridDetailCellViewModel TextCell(IGridTextCellPresenter presenter) => new GridTextCellViewModel(presenter);

    public GridDetailCellViewModel ValueListCell(IGridValueListCellPresenter presenter) => new GridValueListCellViewModel(presenter);
}
