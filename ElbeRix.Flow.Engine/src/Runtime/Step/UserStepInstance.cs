using Client.Glossary;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Runtime.UI;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Runtime.Step;

/// <summary>
/// A pass through a user step: its variables are those after its data sources ran, its items what the
/// user sees and fills in.
/// </summary>
public sealed class UserStepInstance(StepInstanceId id, UserStep step, IReadOnlyDictionary<string, Value> variables)
    : WorkflowStepInstance(id, step, variables)
{
    public new UserStep Step => step;
    public UserStep UserStep => step;
    public IReadOnlyList<InteractionItem> InteractionItems { get; internal set; } = [];

    /// <summary>
    /// How to reload the step when an input changes; none for a step without data sources.
    /// </summary>
    public IMaybe<UserStepPlan> Plan => Actually.If(step.DataSources.Count > 0).Then(() => new UserStepPlan(step.DataSources));

    public IMaybe<int> AutoMoveForwardInMs => step.AutoForwardMs.ToMaybe();
}
