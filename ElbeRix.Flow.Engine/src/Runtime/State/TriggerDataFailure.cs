/*
 * Data from a trigger that could not be used, with a message saying why.
 */
using ElbeRix.Flow.Engine.Model.Triggers;

namespace ElbeRix.Flow.Engine.Runtime.State;

public sealed record TriggerDataFailure(Trigger Trigger, string Message);
