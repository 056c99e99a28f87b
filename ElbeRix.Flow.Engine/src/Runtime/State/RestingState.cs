using System.Collections;
using System.Diagnostics.CodeAnalysis;
using ElbeRix.Flow.Engine.Runtime.Step;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Runtime.State;

/// <summary>
/// Where an execution rests between moves: its variables and the trail of step passes so far.
/// </summary>
public abstract class RestingState(IReadOnlyDictionary<string, Value> variables, IReadOnlyList<WorkflowStepInstance> trail) : IEnvironment<Value>
{
    public IReadOnlyDictionary<string, Value> Variables { get; private protected set; } = variables;
    public IReadOnlyList<WorkflowStepInstance> Trail => trail;
    public WorkflowStepInstance LastStepInstance => trail[^1];

    public bool TryRead(string name, [MaybeNullWhen(false)] out Value value) => Variables.TryGetValue(name, out value);

    public IEnumerator<KeyValuePair<string, Value>> GetEnumerator() => Variables.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

/// <summary>
/// Before the first step, <see cref="Start"/>.
/// </summary>
public sealed class InitialRestingState(IReadOnlyDictionary<string, Value> variables, Model.WorkflowStep start) : RestingState(variables, [])
{
    public Model.WorkflowStep Start => start;
}

/// <summary>
/// Stopped for diagnostics before <see cref="Step"/>, which runs on the next move.
/// </summary>
public sealed class DiagnosticRestingState(IReadOnlyDictionary<string, Value> variables, IReadOnlyList<WorkflowStepInstance> trail, Model.WorkflowStep step)
    : RestingState(variables, trail)
{
    public Model.WorkflowStep Step => step;
}

public sealed class EndRestingState(IReadOnlyDictionary<string, Value> variables, IReadOnlyList<WorkflowStepInstance> trail) : RestingState(variables, trail);
