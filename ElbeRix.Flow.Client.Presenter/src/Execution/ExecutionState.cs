using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution;

/// <summary>
/// How the executions of this client run.
/// </summary>
public interface IExecutionRunState
{
    RunMode RunMode { get; }
}

/// <summary>
/// Tells whether an execution is being started, so a second start waits.
/// </summary>
public interface IExecutionStarterState;

/// <summary>
/// The start info of the execution the execution view is to show, set before it opens.
/// </summary>
public class StartedExecutionState
{
    public IMaybe<ExecutionStartInfo> StartInfo { get; private set; } = Actually.No<ExecutionStartInfo>();

    public void Set(IMaybe<ExecutionStartInfo> startInfo) => StartInfo = startInfo;
}

/// <summary>
/// Which banners an execution may show.
/// </summary>
[Flags]
public enum BannerSupports
{
    NONE = 0
}
