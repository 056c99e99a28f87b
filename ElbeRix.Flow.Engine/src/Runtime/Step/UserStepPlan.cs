using ElbeRix.Flow.Engine.Model.Dependency;

namespace ElbeRix.Flow.Engine.Runtime.Step;

/// <summary>
/// The data sources a user step evaluates again when one of its inputs changes.
/// </summary>
public sealed record UserStepPlan(IReadOnlyList<DataSource> DataSources);
