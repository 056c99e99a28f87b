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

    /// <summary>
    /// The passes kept at hand: of each pinned user step on the trail its last pass, in the order the steps
    /// were first passed; none of the step the execution rests at (it is shown), none that moving back took off.
    /// </summary>
    public static IReadOnlyList<UserStepInstance> GetPinnedStepInstances(this RestingState state) =>
        [.. state.Trail.OfType<UserStepInstance>()
            .Where(pass => pass.Step.Pin != null && !(state.AsUser(out var user) && user.UserStepInstance.Step == pass.Step))
            .GroupBy(pass => pass.Step)
            .Select(passes => passes.Last())];
}
