using Client.Glossary;
using ElbeRix.Flow.Engine.Model;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Runtime.Step;

/// <summary>
/// One pass of a run through a step, with the variables as they were when it was entered.
/// </summary>
public class WorkflowStepInstance(StepInstanceId id, WorkflowStep step, IReadOnlyDictionary<string, Value> variables)
{
    public StepInstanceId Id => id;
    public WorkflowStep Step => step;
    public IReadOnlyDictionary<string, Value> Variables { get; internal set; } = variables;
}
