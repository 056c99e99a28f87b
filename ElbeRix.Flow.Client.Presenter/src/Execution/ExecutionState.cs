using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution;

/// <summary>
/// How the executions of this client run.
/// </summary>
public interface IExecutionRunState
{
    RunMode RunMode { get; set; }
}

/// <summary>
/// The run mode the host sets (standalone until a portal says otherwise).
/// </summary>
public class ExecutionRunModeState : IExecutionRunState
{
    public RunMode RunMode { get; set; }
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
    private IMaybe<ExecutionStartInfo> _startInfo = Actually.No<ExecutionStartInfo>();

    public IMaybe<ExecutionStartInfo> Get() => _startInfo;

    public void Set(IMaybe<ExecutionStartInfo> startInfo) => _startInfo = startInfo;
}

/// <summary>
/// Which banners an execution may show.
/// </summary>
[Flags]
public enum BannerSupports
{
    NONE = 0
}
