using Client.Core.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Services;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Diagnostic;

/// <summary>
/// The break points the designer set: new ones reach every job running in memory at once, and a job the
/// execution screen takes up gets them through <see cref="ApplyTo"/>.
/// </summary>
public class BreakpointService(IApplicationStateReader applicationStateReader) : IBreakpointService
{
    private List<Guid> _breakpoints = [];

    public void SetBreakpoints(List<Guid> breakpoints)
    {
        _breakpoints = [.. breakpoints];
        applicationStateReader.GetJobContainer().IfSome(jobs =>
        {
            foreach (var job in jobs.GetMemoryState().Jobs.Values)
                ApplyTo(job);
        });
    }

    public void ApplyTo(Job job) => job.SetBreakpoints([.. _breakpoints]);
}
