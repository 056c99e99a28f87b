using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.NavApp;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Home;

/// <summary>
/// Where a screen's view goes after a start: to the execution view, to the navigable app's view, or,
/// when the start failed (its failure already shown), nowhere.
/// </summary>
internal static class Launches
{
    public static Action<TView> Transition<TView>(IMaybe<AppLaunch> launch, Action<TView, ExecutionId> toExecution,
        Action<TView, NavAppExecutionStartParameters> toNavApp) => view => launch.IfSome(started =>
    {
        if (started is AppLaunch.Execution execution)
            toExecution(view, execution.StartInfo.ExecutionId);
        else if (started is AppLaunch.NavApp navApp)
            toNavApp(view, navApp.StartParameters);
    });
}
