using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Execution.Scripting;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Script;

/// <summary>
/// The script dialog of a diagnostic start: shows the app's start script with its type checker, keeps each edit,
/// resets to the defaults, and runs a script that type-checks (one that does not is refused and the dialog stays);
/// a run leads to its execution and tells the designer, when one is connected, that the session started.
/// </summary>
public class ScriptPresenter : IScriptPresenter
{
    private readonly EnrolledView<IScriptView> _view;

    public ScriptPresenter(
        IScriptQuerist querist,
        IScriptMutator mutator,
        IUIThreadRunner uiThreadRunner,
        IMaybe<IDiagnosticConnectionHandler> diagnosticConnectionHandler,
        IExecutionStarterState executionStarterState,
        IExecutionRunState executionRunState,
        PresenterActionFactory presenterActionFactory)
    {
        _view = new EnrolledView<IScriptView>(uiThreadRunner);
        var loadMask = _view.LoadMask((view, busy) => view.SetBusyness(busy));

        async Task Masked(Func<Task> run)
        {
            loadMask.Show();
            try
            {
                await run();
            }
            finally
            {
                loadMask.Hide();
            }
        }

        OnInitialize = presenterActionFactory.Create(() => Masked(async () =>
        {
            var setup = await querist.Load();
            await _view.Show(view => view.Initialize(setup.Title, setup.Script, setup.TypeChecker));
        }));
        OnCache = presenterActionFactory.Create<string>(mutator.Cache);
        OnReset = presenterActionFactory.Create(async () =>
        {
            var script = await querist.GetDefaultScript();
            await mutator.Cache(script);
            await _view.Show(view => view.OnScriptReset(script));
        });
        OnExecute = presenterActionFactory.Create<string>(script => Masked(async () =>
        {
            if (!(await mutator.Run(script)).TryGetValue(out var executionId))
                return;
            diagnosticConnectionHandler.IfSome(handler => handler.SessionStarted());
            await _view.Show(view => view.OnTransitionToExecution(executionId));
        }));
        OnQuit = presenterActionFactory.Create(() => _view.Show(view => view.CloseScriptView()));
    }

    public PresenterAction OnInitialize { get; }
    public PresenterAction<string> OnExecute { get; }
    public PresenterAction<string> OnCache { get; }
    public PresenterAction OnQuit { get; }
    public PresenterAction OnReset { get; }

    public Unenroller Enrol(IScriptView view) => _view.Enrol(view, _ => { });
}
