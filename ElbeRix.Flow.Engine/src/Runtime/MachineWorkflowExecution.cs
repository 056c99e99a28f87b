using Client.Glossary;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Model;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Runtime;

/// <summary>
/// Runs a workflow without user steps from start to end, e.g. to preload data, make inbox tasks or do
/// a queued execution.
/// </summary>
public sealed class MachineWorkflowExecution : IMachineWorkflowExecution
{
    private readonly WorkflowStep _start;
    private readonly Dictionary<string, Value> _variables;
    private readonly StepRunner _runner;

    private MachineWorkflowExecution(WorkflowStep start, Dictionary<string, Value> variables, IExecutionContext context)
    {
        _start = start;
        _variables = variables;
        _runner = new StepRunner(context);
    }

    /// <summary>
    /// Starts at the step <paramref name="startStepId"/>, else at the first entry point.
    /// </summary>
    public static async Task<MachineWorkflowExecution> Create(Workflow workflow, IExecutionContext context, IEnvironment<Value> environment, StepId? startStepId = null)
    {
        var start = startStepId is { } id ? workflow.FindWorkflowStep(id) : workflow.EntryPoints[0];
        return new(start, await StepRunner.StartVariables(start, environment), context);
    }

    /// <summary>
    /// The result of the end step; null when it has none.
    /// </summary>
    public async Task<RunResult?> RunAsync(CancellationToken cancellationToken)
    {
        var variables = _variables.ToDictionary();
        var step = _start;
        while (step is not EndStep)
        {
            cancellationToken.ThrowIfCancellationRequested();
            _runner.Log(step);
            step = StepRunner.Next(step, await _runner.Run(step, variables, null, cancellationToken));
        }
        _runner.Log(step);
        return step is EndStep { Result: { } result } ? new RunResult(await _runner.Evaluate(step, result, variables)) : null;
    }

    public readonly record struct RunResult(Value Value);
}
