using System.Collections.Concurrent;
using Client.ViewModels.Misc;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Detail;
using ElbeRix.Flow.Client.Presenter.Shared.Typography;

namespace ElbeRix.Flow.Client.Presenter.Tests;

public sealed partial class Composition
{
    /// <summary>
    /// The detail presenters of the grid rows opened in the row view (a row added), by row, as 011 keeps them.
    /// </summary>
    public ConcurrentDictionary<GridRowId, IGridDetailPresenter> GridRows { get; } = [];
}

/// <summary>
/// Measures a text as 8 pixels a character, one line of 20 pixels.
/// </summary>
public sealed class CharacterMeasurers : ITextMeasurerProvider, ITextMeasurer
{
    public ITextMeasurer GetTextMeasurer(TextMeasurerContext context, GridRowHeight rowHeightMode) => this;

    public Task Setup() => Task.CompletedTask;

    public ValueTask<Dictionary<int, int>> MeasureWidths(Dictionary<int, List<string>> textsByColumn) =>
        ValueTask.FromResult(textsByColumn.ToDictionary(column => column.Key, column => column.Value.Select(text => text.Length * 8).DefaultIfEmpty(0).Max()));
}
