using Client.Glossary;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Runtime;

/// <summary>
/// A machine run a queue step asks for: from <see cref="StartStepId"/> with <see cref="Values"/> as its variables.
/// </summary>
public sealed record QueuedExecutionEntryPoint(StepId StartStepId, string ResolvedName, DateTimeOffset CreatedAt, IEnvironment<Value> Values);
