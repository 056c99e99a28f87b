/*
 * Identifies a user step resting state by the id of its step pass; TriggerContainer compares these
 * keys.
 */
using Client.Glossary;

namespace ElbeRix.Flow.Engine.Runtime.State;

public readonly record struct UserStepRestingStateId(StepInstanceId StepInstanceId);
