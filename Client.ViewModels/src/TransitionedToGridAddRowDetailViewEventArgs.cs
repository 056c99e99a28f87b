/*
 * Event data for a transition to a grid's add-row detail view, naming both the grid instance and
 * the row.
 */
using System;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;

namespace Client.ViewModels;

public class TransitionedToGridAddRowDetailViewEventArgs : EventArgs
{
    public TransitionedToGridAddRowDetailViewEventArgs(GridInstanceId gridInstanceId, GridRowId gridRowId)
    {
        GridInstanceId = gridInstanceId;
        GridRowId = gridRowId;
    }

    public GridInstanceId GridInstanceId { get; }
    public GridRowId GridRowId { get;  }
}
