namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;

/// <summary>
/// Id of one grid control, by which its fullscreen view and its rows are opened.
/// </summary>
public readonly record struct GridInstanceId(Guid Value);

public readonly record struct GridRowId(Guid Value);

public enum GridRowHeight
{
    Mobile,
    Medium,
    Maximum
}

public enum GridColumnType
{
    Text,
    DeleteRow,
    SelectRowRadio,
    Mark,
    Selection
}
