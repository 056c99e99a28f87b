using Client.Core.Execution;

namespace ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;

/// <summary>
/// The break points of a diagnostic run.
/// </summary>
public interface IBreakpointService
{
    /// <summary>
    /// From now on the runs stop before the steps of these ids (none: they no longer stop).
    /// </summary>
    void SetBreakpoints(List<Guid> breakpoints);

    /// <summary>
    /// Gives the job the break points set.
    /// </summary>
    void ApplyTo(Job job);
}
