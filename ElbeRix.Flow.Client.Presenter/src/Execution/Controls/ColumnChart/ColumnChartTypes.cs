namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.ColumnChart;

public enum ChartSize
{
    Small,
    Medium,
    Large
}

/// <summary>
/// One series of a column chart: its name and the value of each labelled column.
/// </summary>
public record SerieDataCollection(string Name, IReadOnlyList<(string Label, decimal Value)> Values);
