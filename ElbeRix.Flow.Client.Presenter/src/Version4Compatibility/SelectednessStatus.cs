namespace ElbeRix.Flow.Client.Presenter.Version4Compatibility;

/// <summary>
/// How many rows of a grid are selected.
/// </summary>
public enum SelectednessStatus
{
    None,
    Some,
    All
}
