using Client.Core.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Impl.Script;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Engine.Scripting;
using Engine.Scripting2;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Diagnostic;

/// <summary>
/// The diagnostic panel's evaluator: evaluates an expression with Engine.Scripting2 against the variables and
/// modules the job's current step sees, and shows the value as FlowScript (or what went wrong).
/// </summary>
public class FlowScriptEvaluatorPresenter : IFlowScriptEvaluatorPresenter
{
    private readonly EnrolledView<IFlowScriptEvaluatorView> _view;

    public FlowScriptEvaluatorPresenter(Job job, IUIThreadRunner uiThreadRunner, PresenterActionFactory presenterActionFactory)
    {
        _view = new EnrolledView<IFlowScriptEvaluatorView>(uiThreadRunner);
        OnInitialize = presenterActionFactory.Create(() =>
        {
            var environment = StepEnvironment(job);
            var checker = ScriptTypeChecker.Of(environment, environment is EvaluationEnvironment step ? step.Modules : []);
            return _view.Show(view => view.Initialize(checker));
        });
        OnEvaluate = presenterActionFactory.Create<string>(async script =>
        {
            var result = await Evaluate(job, script);
            await _view.Show(view => view.OnResult(result));
        });
    }

    public PresenterAction OnInitialize { get; }

    public PresenterAction<string> OnEvaluate { get; }

    public Unenroller Enrol(IFlowScriptEvaluatorView view) => _view.Enrol(view, _ => { });

    /// <summary>
    /// The variables (and modules) a script of the current step sees; before the first step, the start variables.
    /// </summary>
    internal static IEnvironment<Value> StepEnvironment(Job job) =>
        job.Trail.Count > 0 ? job.GetEnvironmentForCurrentStep() : job.GetCurrentState();

    private static async Task<string> Evaluate(Job job, string script)
    {
        try
        {
            var expression = ExpressionParser.Instance.ParseExpression(script);
            var value = StepEnvironment(job) is EvaluationEnvironment step
                ? await step.Evaluate(expression)
                : await expression.Evaluate(job.GetCurrentState(), [], new RuntimeOptions());
            return DiagnosticValues.Print(value);
        }
        catch (Exception exception)
        {
            return exception.Message;
        }
    }
}
