using System.Collections.Concurrent;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.List;

namespace ElbeRix.Flow.Client.Presenter.Tests;

public sealed partial class Composition
{
    /// <summary>
    /// The full-screen lists the controls opened, by id, as 011 keeps them for the list dialog.
    /// </summary>
    public ConcurrentDictionary<ListSelectionInstanceId, IListSelectionListPresenter> ListPresenters { get; } = new();
}
