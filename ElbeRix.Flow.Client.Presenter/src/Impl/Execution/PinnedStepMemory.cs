using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution;

/// <summary>
/// Which pinned step is open and whether pinned steps show at half the screen; 011 keeps one per
/// root execution, so a sub-workflow's screen finds them as its parent left them.
/// </summary>
public sealed class PinnedStepMemory : IPinnedStepMemory
{
    private IMaybe<PinnedStepId> _activePinnedStep = Actually.No<PinnedStepId>();
    private bool _halfScreen;

    public IMaybe<PinnedStepId> GetActivePinnedStep() => _activePinnedStep;

    public bool GetPinnedStepSize() => _halfScreen;

    public void SetActivePinnedStep(IMaybe<PinnedStepId> pinnedStepId) => _activePinnedStep = pinnedStepId;

    public void TogglePinnedStepSize() => _halfScreen = !_halfScreen;
}
