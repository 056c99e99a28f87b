namespace ElbeRix.Flow.Engine.Model;

/// <summary>
/// Ends the run; a machine run gives the value of <see cref="Result"/>.
/// </summary>
public sealed class EndStep : WorkflowStep
{
    public string? Result { get; init; }
}
