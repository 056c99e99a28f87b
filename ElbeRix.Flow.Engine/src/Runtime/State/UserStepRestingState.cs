using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Model.Dependency;
using ElbeRix.Flow.Engine.Model.Triggers;
using ElbeRix.Flow.Engine.Runtime.Step;
using ElbeRix.Flow.Engine.Runtime.UI;
using ElbeRix.Framework;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Runtime.State;

/// <summary>
/// Showing a user step to the user.
/// </summary>
public sealed class UserStepRestingState(IReadOnlyDictionary<string, Value> variables, IReadOnlyList<WorkflowStepInstance> trail, UserStepInstance userStepInstance)
    : RestingState(variables, trail)
{
    public UserStepInstance UserStepInstance => userStepInstance;

    public UserStepRestingStateId Id => new(userStepInstance.Id);

    /// <summary>
    /// Starts the step's triggers, unless the container already runs those of this state; their data
    /// goes into the input of the trigger's variable.
    /// </summary>
    public void StartTriggers(TriggerContainer<UserStepRestingStateId> triggerContainer, ITriggerFactory triggerFactory, IExecutionContext context, Action<TriggerDataFailure> onFailure) =>
        triggerContainer.Run(Id, () => [.. userStepInstance.Step.Triggers.Select(trigger => triggerFactory.Start(trigger, data => Receive(trigger, data, context, onFailure)))]);

    /// <summary>
    /// Evaluates the data sources and the controls again; the inputs keep what the user entered.
    /// </summary>
    public Task<Result<Unit, WorkflowFailure>> Reload(IExecutionContext context) => Refresh(context, 0, userStepInstance.Step.DataSources);

    /// <summary>
    /// The inputs up to <paramref name="index"/> set their variables, the plan's data sources run again and
    /// the controls after the index are evaluated anew.
    /// </summary>
    public Task<Result<Unit, WorkflowFailure>> ReloadOnDependentControlChange(IExecutionContext context, int index, UserStepPlan plan) =>
        Refresh(context, index + 1, plan.DataSources);

    private async Task<Result<Unit, WorkflowFailure>> Refresh(IExecutionContext context, int kept, IReadOnlyList<DataSource> dataSources)
    {
        var runner = new StepRunner(context);
        var step = userStepInstance.Step;
        var items = userStepInstance.InteractionItems;
        var values = Variables.ToDictionary();
        StepRunner.SetInputs(items.Take(kept), values);
        try
        {
            await runner.RunDataSources(step, dataSources, values);
            var rebuilt = await runner.BuildItems(step, step.Controls.Skip(kept), values);
            if (kept == 0)
            {
                foreach (var (old, item) in items.Zip(rebuilt))
                    (item as InputInteractionItem)?.Value = old.Value;
            }
            userStepInstance.InteractionItems = [.. items.Take(kept), .. rebuilt];
            Variables = userStepInstance.Variables = values;
            return new Unit();
        }
        catch (MachineWorkflowFailureException e)
        {
            return e.Failure;
        }
    }

    private ValueTask Receive(Trigger trigger, Value data, IExecutionContext context, Action<TriggerDataFailure> onFailure)
    {
        var input = userStepInstance.InteractionItems.OfType<InputInteractionItem>().FirstOrDefault(i => i.OutputVariableName == trigger.Variable);
        if (input == null)
            onFailure(new TriggerDataFailure(trigger, $"No input of '{trigger.Variable}' takes the data"));
        else
        {
            input.Value = data;
            context.AppLogger.LogStep(trigger.Kind, "trigger");
        }
        return ValueTask.CompletedTask;
    }
}
