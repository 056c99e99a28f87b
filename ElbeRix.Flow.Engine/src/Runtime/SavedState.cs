/*
 * Turns a RestingState into one FlowScript record value and back. Of writes the state kind, the
 * step to run next, the variables and each trail pass. Read walks the saved trail in order against
 * the given workflow, rebuilding user passes through the runner, then builds the state class that
 * the kind text names. A field of the wrong shape makes Read throw InvalidDataException.
 */
using Client.Glossary;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Runtime.State;
using ElbeRix.Flow.Engine.Runtime.Step;
using ElbeRix.Flow.Engine.Runtime.UI;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Runtime;

/// <summary>
/// A resting state as one record value: <c>{state: 'initial'|'user'|'diagnostic'|'end', step: id of the
/// step to run next, variables, trail: [{id, step, variables, inputs}]}</c>, where the inputs of a user
/// step pass are the values of its inputs in order.
/// </summary>
internal static class SavedState
{
    private static readonly ValueFactory F = ValueFactory.Instance;

    /// <summary>
    /// Only initial and diagnostic states store a step, because a user state's step is its last
    /// trail pass; any other state type is written as 'end'.
    /// </summary>
    public static Value Of(RestingState state) => F.Record(new Dictionary<string, Value>
    {
        ["state"] = F.Text(state switch
        {
            InitialRestingState => "initial",
            UserStepRestingState => "user",
            DiagnosticRestingState => "diagnostic",
            _ => "end",
        }),
        ["step"] = state switch
        {
            InitialRestingState initial => F.Text(initial.Start.Id.ToString()),
            DiagnosticRestingState diagnostic => F.Text(diagnostic.Step.Id.ToString()),
            _ => F.Null(),
        },
        ["variables"] = F.Record(state.Variables),
        ["trail"] = F.Sequence([.. state.Trail.Select(instance => F.Record(new Dictionary<string, Value>
        {
            ["id"] = F.Text(instance.Id.Value.ToString()),
            ["step"] = F.Text(instance.Step.Id.ToString()),
            ["variables"] = F.Record(instance.Variables),
            ["inputs"] = F.Sequence([.. (instance as UserStepInstance)?.InteractionItems.OfType<InputInteractionItem>().Select(i => i.Value) ?? []]),
        }))]),
    });

    public static async ValueTask<RestingState> Read(Value saved, Workflow workflow, StepRunner runner)
    {
        var fields = Fields(saved);
        var trail = new List<WorkflowStepInstance>();
        foreach (var entry in Items(fields["trail"]))
        {
            var instance = Fields(entry);
            var step = Step(instance["step"], workflow);
            var id = new StepInstanceId(Guid.Parse(Text(instance["id"])));
            var variables = Fields(instance["variables"]);
            if (step is not UserStep userStep)
            {
                trail.Add(new WorkflowStepInstance(id, step, variables));
                continue;
            }
            // A user pass is shown anew from its saved variables, so its interaction items exist
            // before the saved input values go in.
            var userInstance = await runner.Show(userStep, id, variables);
            // Zip pairs inputs and saved values in order and stops at the shorter side: with three
            // inputs and two saved values, the third input keeps what Show gave it.
            foreach (var (input, value) in userInstance.InteractionItems.OfType<InputInteractionItem>().Zip(Items(instance["inputs"])))
                input.Value = value;
            trail.Add(userInstance);
        }
        var state = Fields(fields["variables"]);
        // Unknown kind texts become an end state. A 'user' state takes the last trail pass as the
        // one shown, so that pass must be a user pass.
        return Text(fields["state"]) switch
        {
            "initial" => new InitialRestingState(state, Step(fields["step"], workflow)),
            "user" => new UserStepRestingState(state, trail, (UserStepInstance)trail[^1]),
            "diagnostic" => new DiagnosticRestingState(state, trail, Step(fields["step"], workflow)),
            _ => new EndRestingState(state, trail),
        };
    }

    /// <summary>
    /// Step ids are stored as Guid text; an id the workflow lacks throws KeyNotFoundException.
    /// </summary>
    private static WorkflowStep Step(Value id, Workflow workflow) => workflow.FindWorkflowStep(new StepId(Guid.Parse(Text(id))));

    private static IReadOnlyDictionary<string, Value> Fields(Value value) => value.IsRecord(out var fields) ? fields : throw Invalid();

    private static IReadOnlyList<Value> Items(Value value) => value.IsMaterializedSequence(out var items) ? items : throw Invalid();

    private static string Text(Value value) => value.IsText(out var text) ? text : throw Invalid();

    private static InvalidDataException Invalid() => new("The saved execution state is not one this engine wrote");
}
