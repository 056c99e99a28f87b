using System.Diagnostics.CodeAnalysis;
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Engine.Runtime.State.Extensions;

public static class RestingStateExtensions
{
    public static bool IsInitial(this RestingState state) => state is InitialRestingState;
    public static bool IsUser(this RestingState state) => state is UserStepRestingState;
    public static bool IsEnd(this RestingState state) => state is EndRestingState;

    public static bool AsUser(this RestingState state, [NotNullWhen(true)] out UserStepRestingState? userState) => (userState = state as UserStepRestingState) != null;

    public static bool AsDiagnostic(this RestingState state, [NotNullWhen(true)] out DiagnosticRestingState? diagnosticState) =>
        (diagnosticState = state as DiagnosticRestingState) != null;

    public static bool AsUser(this WorkflowStepInstance stepInstance, [NotNullWhen(true)] out UserStepInstance? userStepInstance) =>
        (userStepInstance = stepInstance as UserStepInstance) != null;

    /// <summary>
    /// The step pass the execution came to last; throws before the first step.
    /// </summary>
    public static WorkflowStepInstance GetLastStepInstanceFromFullTrail(this RestingState state) => state.LastStepInstance;
}
