using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Runtime.State;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Runtime;

public static class Execution
{
    /// <summary>
    /// The variables a script of the step sees at rest, over the preloaded ones; at the user step shown,
    /// its inputs count as set.
    /// </summary>
    public static IEnvironment<Value> CreateEnvironmentForStep(RestingState state, IExecutionContext context, WorkflowStep step)
    {
        var variables = state.Variables.ToDictionary();
        if (state is UserStepRestingState user && user.UserStepInstance.Step == step)
            StepRunner.SetInputs(user.UserStepInstance.InteractionItems, variables);
        return new StepRunner(context).Scope(step, variables);
    }
}
