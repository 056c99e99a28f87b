using Client.Glossary;

namespace ElbeRix.Flow.Engine.Model;

/// <summary>
/// A queued run starting at <see cref="Start"/>, named by the <see cref="Name"/> template, with the members
/// of the <see cref="Values"/> record as its variables.
/// </summary>
public sealed record QueueEntry(StepId Start, string Name, string Values);
