namespace ElbeRix.Flow.Engine.Model.Dependency;

/// <summary>
/// Data a user step depends on: <see cref="Variable"/> is set to the FlowScript <see cref="Expression"/>
/// when the step is entered or reloaded.
/// </summary>
public sealed record DataSource(string Variable, string Expression);
