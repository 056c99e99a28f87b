/*
 * Declares the diagnostic script evaluator's contracts. The view is initialized with a script type
 * checker, sends text to evaluate, and receives each result as a string.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Execution.Scripting;

namespace ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;

public interface IFlowScriptEvaluatorPresenter : IViewPresenter<IFlowScriptEvaluatorView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<string> OnEvaluate { get; }
}

public interface IFlowScriptEvaluatorView
{
    void OnResult(string result);
    void Initialize(IScriptTypeChecker typeChecker);
}
