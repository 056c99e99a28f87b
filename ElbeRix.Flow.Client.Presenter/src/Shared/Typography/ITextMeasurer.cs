namespace ElbeRix.Flow.Client.Presenter.Shared.Typography;

/// <summary>
/// Measures texts as the view will draw them.
/// </summary>
public interface ITextMeasurer
{

    /// <summary>
    /// The widest text of each column, by column index.
    /// </summary>
    ValueTask<Dictionary<int, int>> MeasureWidths(Dictionary<int, List<string>> textsByColumn);
}
