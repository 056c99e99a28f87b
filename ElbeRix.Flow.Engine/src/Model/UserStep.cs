using ElbeRix.Flow.Engine.Model.Dependency;
using ElbeRix.Flow.Engine.Model.Steps.Controls;
using ElbeRix.Flow.Engine.Model.Triggers;

namespace ElbeRix.Flow.Engine.Model;

/// <summary>
/// A step shown to the user: its data sources are evaluated on entry (and on reload), then its controls.
/// </summary>
public sealed class UserStep : WorkflowStep
{
    public IReadOnlyList<Control> Controls { get; init; } = [];
    public IReadOnlyList<DataSource> DataSources { get; init; } = [];
    public IReadOnlyList<Trigger> Triggers { get; init; } = [];
    public bool AllowReloading { get; init; }

    /// <summary>
    /// Moves forward by itself after this many milliseconds.
    /// </summary>
    public int? AutoForwardMs { get; init; }

    /// <summary>
    /// Pinned: passed once, the step stays at hand beside the steps after it.
    /// </summary>
    public StepPin? Pin { get; init; }
}
