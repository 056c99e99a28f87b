using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.NavApp;

namespace ElbeRix.Flow.Client.Presenter.Home;

/// <summary>
/// Where the start of an app leads: to the execution view of a sequential app's execution, or to the
/// view of a navigable app.
/// </summary>
public abstract record AppLaunch
{
    private AppLaunch() { }

    public sealed record Execution(ExecutionStartInfo StartInfo) : AppLaunch;

    public sealed record NavApp(NavAppExecutionStartParameters StartParameters) : AppLaunch;
}
