using System;

namespace Client.ViewModels.Controls.Grid;

/// <summary>
/// ViewModel for the cells in the GridDetailView. Each cell has a given label control,
/// and an input control for editing the data in the cell. Labels may be shared across
/// multiple cells.
/// </summary>
public abstract class GridDetailCellViewModel: ViewModel
{
    /// <summary>
    /// Gets whether this cell has been fully initialized. This is set to true
    /// the first time the Initialize method of the cell has completed.
    /// </summary>
    public bool IsInitialized { get; private set; }

    /// <summary>
    /// Signals to the system that the cell has finished initialization. Should be invoked
    /// once from the derived type's initialization.
    /// </summary>
    protected void CompleteInitialization()
    {
        // Set before notifying so listeners that read IsInitialized see the new state.
        IsInitialized = true;
        // Lets the owning detail view re-check whether all its cells are initialized.
        PropertyChangedAction();
    }

    /// <summary>
    /// Gets or sets action to invoke when there is a property change in the
    /// constituent bits. This is required for correctly propagating presenter
    /// updates for the time being.
    /// </summary>
    public Action PropertyChangedAction { get; set; } = () => { };
}
