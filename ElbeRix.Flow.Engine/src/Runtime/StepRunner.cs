/*
 * Evaluates a step's scripts and runs single steps against a variable dictionary that the caller
 * owns and that each step updates in place. Run handles steps that need no user and returns the id
 * of the next step, which Next turns into a step. Enter, Show, RunDataSources and BuildItems
 * prepare a user step by evaluating its data sources and controls. Scripts passed through Evaluate
 * or Resolve go through Guard, so parse, type and invalid-operation errors become design failures
 * that name the step and quote the script.
 */
using Client.Glossary;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Model.Dependency;
using ElbeRix.Flow.Engine.Model.Instructions;
using ElbeRix.Flow.Engine.Model.Steps.Controls;
using ElbeRix.Flow.Engine.Runtime.Step;
using ElbeRix.Flow.Engine.Runtime.UI;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Flow.Engine.Text;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Engine.Runtime;

/// <summary>
/// Runs steps in an execution context. A failing step throws <see cref="MachineWorkflowFailureException"/>;
/// a script that does not parse, fit or run is a design failure.
/// </summary>
internal sealed class StepRunner(IExecutionContext context)
{
    /// <summary>
    /// A new scope is built on every call, so the given variables hide same-named values of the
    /// preload resource environment, and the trace logger is named after the step's workflow.
    /// </summary>
    public EvaluationEnvironment Scope(WorkflowStep step, IReadOnlyDictionary<string, Value> variables) =>
        new(variables, context.PreloadResourceEnvironment, context.FlowScriptContext.GetRuntimeModules(context.AppId),
            context.FlowScriptContext.GetScriptRuntimeOptions(context.AppLogger.GetTraceLogger(step.Workflow.WorkflowName)));

    /// <summary>
    /// Parsing happens inside the guard, so a script that does not parse becomes a design failure
    /// like one that fails to type-check or run.
    /// </summary>
    public ValueTask<Value> Evaluate(WorkflowStep step, string script, IReadOnlyDictionary<string, Value> variables) =>
        Guard(step, script, () => Scope(step, variables).Evaluate(ExpressionParser.Instance.ParseExpression(script)));

    public ValueTask<string> Resolve(WorkflowStep step, string template, IReadOnlyDictionary<string, Value> variables)
    {
        var scope = Scope(step, variables);
        // The template resolves with the same modules and options that Evaluate would use.
        return Guard(step, template, () => new StringTemplate(template).ResolveToString(scope, scope.Modules, scope.Options));
    }

    /// <summary>
    /// A design failure without technical info, for faults in the workflow's structure that show up
    /// at run time.
    /// </summary>
    public static MachineWorkflowFailureException Design(WorkflowStep step, string description) => new(new WorkflowDesignFailure(step.Name, description));

    /// <summary>
    /// The step is looked up among the workflow's AllSteps; the message tells a null id apart from
    /// an id that matches no step.
    /// </summary>
    public static WorkflowStep Next(WorkflowStep step, StepId? next) =>
        step.Workflow.AllSteps.FirstOrDefault(s => s.Id == next) ?? throw Design(step, next == null ? "The step has no next step" : $"No step {next} follows");

    /// <summary>
    /// Starts machine variables from the environment; a user entry point fills in what its parameter type declares.
    /// </summary>
    public static async ValueTask<Dictionary<string, Value>> StartVariables(WorkflowStep start, IEnvironment<Value> environment)
    {
        var variables = environment.GetValuesFromEnvironment();
        // For a user entry point, the environment's values are normalized to its parameter record
        // type; when that gives no record, or the start is any other step, the raw environment
        // values are used.
        return start is UserEntryPoint entry && (await ValueFactory.Instance.Record(variables).Normalize(entry.GetParameterRecordType())).IsRecord(out var normalized)
            ? normalized.ToDictionary()
            : variables.ToDictionary();
    }

    public static void SetInputs(IEnumerable<InteractionItem> items, Dictionary<string, Value> variables)
    {
        // The type filter drops display items, and items without a variable are skipped; two
        // inputs with the same variable leave the later one's value.
        foreach (var input in items.OfType<InputInteractionItem>().Where(i => i.OutputVariableName.Length > 0))
            variables[input.OutputVariableName] = input.Value;
    }

    public void Log(WorkflowStep step) => context.AppLogger.LogStep(step.Name, step.GetType().Name);

    /// <summary>
    /// Runs a step that needs no user and gives the id of the step to go on to. Only a user execution
    /// passes <paramref name="queue"/>, so only it runs queue steps.
    /// </summary>
    public async ValueTask<StepId?> Run(WorkflowStep step, Dictionary<string, Value> variables, Func<IReadOnlyList<QueuedExecutionEntryPoint>, Task>? queue, CancellationToken ct)
    {
        // An assertion whose condition holds does not match its case, so the switch goes on to the
        // later patterns.
        switch (step)
        {
            case Assignment assignment:
                // Writes into the caller's dictionary, so later steps see the new value.
                variables[assignment.Variable] = await Evaluate(step, assignment.Expression, variables);
                break;
            case Decision decision:
                // Decision returns at once: Next when the condition is true, Otherwise when false;
                // a non-boolean result is a design failure.
                return await Condition(step, decision.Condition, variables) ? step.Next : decision.Otherwise;
            case Assertion assertion when !await Condition(step, assertion.Condition, variables):
                // The message template is resolved only when the assertion fails.
                throw new MachineWorkflowFailureException(new WorkflowAssertionFailure(step.Name, await Resolve(step, assertion.Message, variables)));
            case MachineStep machine:
                await RunTask(machine, variables, ct);
                break;
            case SubWorkflowStep sub:
                // The sub-workflow is looked up relative to the current workflow, by the sub
                // step's app id and version and the context's package.
                var workflow = await new EmbeddedWorkflowSupplier(step.Workflow, context.WorkflowSupplier).SupplyWorkflowAsync(sub.AppId, sub.AppVersion, context.PackageId);
                // The arguments script must give a record; its fields become the child run's
                // environment.
                var arguments = new DictionaryEnvironment<Value>(await Record(step, sub.Arguments, variables));
                var result = await (await MachineWorkflowExecution.Create(workflow, context, arguments)).RunAsync(ct);
                if (sub.Variable != null)
                    variables[sub.Variable] = result?.Value ?? ValueFactory.Instance.Null();
                break;
            case QueueStep queueStep:
                // A null queue means a machine execution is running this step.
                if (queue == null)
                    throw Design(step, "Only a user execution queues executions");
                var entries = new List<QueuedExecutionEntryPoint>();
                foreach (var entry in queueStep.Entries)
                {
                    // Each entry gets its start, its resolved name, the context's current local
                    // time and its values record; all entries are built before the single queue
                    // call, so one failing entry means none are queued.
                    entries.Add(new(entry.Start, await Resolve(step, entry.Name, variables), context.TimeProvider.GetLocalNow(),
                        new DictionaryEnvironment<Value>(await Record(step, entry.Values, variables))));
                }
                await queue(entries);
                break;
            case UserStep:
                throw Design(step, "Only a user execution shows user steps");
        }
        // Assignments, machine steps, sub-workflows, queue steps and any step matched by no case
        // go on to step.Next.
        return step.Next;
    }

    /// <summary>
    /// Runs the step's data sources, then shows it.
    /// </summary>
    public async ValueTask<UserStepInstance> Enter(UserStep step, Dictionary<string, Value> variables)
    {
        await RunDataSources(step, step.DataSources, variables);
        // Data sources write into the caller's dictionary first; the instance receives a copy, so
        // later changes to the variables leave it as shown.
        return await Show(step, new StepInstanceId(Guid.NewGuid()), variables.ToDictionary());
    }

    public async ValueTask<UserStepInstance> Show(UserStep step, StepInstanceId id, IReadOnlyDictionary<string, Value> variables) =>
        new(id, step, variables) { InteractionItems = await BuildItems(step, step.Controls, variables) };

    public async ValueTask RunDataSources(UserStep step, IEnumerable<DataSource> dataSources, Dictionary<string, Value> variables)
    {
        // Data sources run in order, so each one sees the variables set by those before it.
        foreach (var dataSource in dataSources)
            variables[dataSource.Variable] = await Evaluate(step, dataSource.Expression, variables);
    }

    public async ValueTask<List<InteractionItem>> BuildItems(UserStep step, IEnumerable<Control> controls, IReadOnlyDictionary<string, Value> variables)
    {
        var items = new List<InteractionItem>();
        foreach (var control in controls)
        {
            // The label is resolved first, so the options error can quote it.
            var label = await Resolve(step, control.Label, variables);
            // A current value of the control's variable wins over its Value script, which wins
            // over null; e.g. with amount already 5 and a Value script of 0, the item shows 5.
            var value = control.Variable != null && variables.TryGetValue(control.Variable, out var current) ? current
                : control.Value != null ? await Evaluate(step, control.Value, variables)
                : ValueFactory.Instance.Null();
            // No options script gives an empty list; a script that gives no materialized sequence
            // is a design failure.
            IReadOnlyList<Value> options = control.Options == null ? []
                : (await Evaluate(step, control.Options, variables)).IsMaterializedSequence(out var sequence) ? sequence
                : throw Design(step, $"The options of '{label}' are no sequence");
            // The named kinds are matched before the >= Header arm, so every other kind from
            // Header upward becomes a display item and all remaining kinds become plain input
            // items.
            items.Add(control.Kind switch
            {
                ControlKind.TextInput or ControlKind.MultiLineTextInput => new TextInputItem(control, label, value, options),
                ControlKind.NumericInput => new NumericInputItem(control, label, value, options),
                ControlKind.ListSelection => new ListSelectionItem(control, label, value, options),
                ControlKind.MenuSelection => new MenuSelectionItem(control, label, value, options),
                ControlKind.ListPresentation => new ListPresentationItem(control, label, value, options),
                >= ControlKind.Header => new DisplayItem(control, label, value, options),
                _ => new InputInteractionItem(control, label, value, options),
            });
        }
        return items;
    }

    private async ValueTask RunTask(MachineStep step, Dictionary<string, Value> variables, CancellationToken ct)
    {
        var arguments = new Dictionary<string, Value>();
        // Arguments are evaluated before the connector runs, so script errors here are design
        // failures, not connector failures.
        foreach (var (name, script) in step.Arguments)
            arguments[name] = await Evaluate(step, script, variables);
        IReadOnlyDictionary<string, Value> results;
        try
        {
            results = await context.ConnectorTaskExecutor.ExecuteAsync(context, step.Workflow.AppId, step.Workflow.AppVersion, step.ConnectorId.ToMaybe(),
                step.Modules, step.TaskId, context.AppLogger.IsLoggingHttp, arguments, ct);
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            // Every exception except cancellation becomes a connector failure; cancellation
            // propagates unchanged.
            throw new MachineWorkflowFailureException(new WorkflowConnectorFailure(step.Name, e));
        }
        // Results are merged into the variables and overwrite values of the same names.
        foreach (var (name, value) in results)
            variables[name] = value;
    }

    private async ValueTask<bool> Condition(WorkflowStep step, string script, IReadOnlyDictionary<string, Value> variables) =>
        (await Evaluate(step, script, variables)).IsBoolean(out var holds) ? holds : throw Design(step, $"'{script}' gives no boolean");

    private async ValueTask<IReadOnlyDictionary<string, Value>> Record(WorkflowStep step, string script, IReadOnlyDictionary<string, Value> variables) =>
        (await Evaluate(step, script, variables)).IsRecord(out var fields) ? fields : throw Design(step, $"'{script}' gives no record");

    private static async ValueTask<T> Guard<T>(WorkflowStep step, string script, Func<ValueTask<T>> evaluate)
    {
        try
        {
            return await evaluate();
        }
        catch (Exception e) when (e is ParseException or TypeCheckException or InvalidOperationException)
        {
            // Only these three exception types are converted, with the script as technical info;
            // any other exception propagates unchanged.
            throw new MachineWorkflowFailureException(new WorkflowDesignFailure(step.Name, e.Message, script));
        }
    }
}
