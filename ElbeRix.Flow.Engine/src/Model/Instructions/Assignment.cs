namespace ElbeRix.Flow.Engine.Model.Instructions;

/// <summary>
/// Sets <see cref="Variable"/> to the value of the FlowScript <see cref="Expression"/>.
/// </summary>
public sealed class Assignment : WorkflowStep
{
    public string Variable { get; init; } = "";
    public string Expression { get; init; } = "";
}
