/*
 * Drives the diagnostic features of the presenter layer against the local server shared by the
 * LocalServer collection. It covers three things: the script dialog that starts an app from an
 * input script, the diagnostic panel over a running job, and the connection view that follows a
 * designer session URL. Each test begins with SignedIn, which builds a fresh composition, signs
 * in, switches to the production environment and returns its launcher. The tests then create views
 * from that composition and check the results in its job store, stored settings and dialog viewer.
 */
using Client.Core.Execution;
using Client.Core.Tests;
using Client.Glossary;
using Client.ViewModels;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Diagnostic;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Tests;

[Collection(nameof(LocalServer))]
public sealed class DiagnosticTests
{
    private static readonly AppId ColdChain = new(Guid.Parse("50000000-0000-4000-8000-000000000003"));
    /// <summary>
    /// Pairs the app with a fixed version and package and an empty map of dependency versions. The
    /// designer-session test compares the start info fetched from the server against these three
    /// values.
    /// </summary>
    private static readonly DiagnosticStartInfo ColdChainStart = new(ColdChain, new AppVersion(Guid.Parse("60000000-0000-4000-8000-000000000003")),
        LocalServer.FieldService, new Dictionary<AppId, AppVersion>());

    /// <summary>
    /// Every test in the collection shares one server instance, and the constructor points the
    /// client at it before anything is created.
    /// </summary>
    public DiagnosticTests(LocalServer server) => server.PointClientHere();

    [Fact]
    public async Task TheScriptDialogRefusesAScriptThatDoesNotTypeCheckAndRunsOneThatDoes()
    {
        var (composition, launcher) = await SignedIn();
        var (view, presenter) = composition.CreateScriptView(ColdChainStart, launcher);
        var started = new List<ExecutionId>();
        // A run counts as started only when the view is told to move to the execution view, so the
        // list stays empty while scripts are refused.
        view.TransitionedToExecutionView += (_, e) => started.Add(e.ExecutionId);
        await presenter.OnInitialize.ExecuteAsync();
        // Initialisation loads the app's title and its default input script.
        Assert.Equal(("Cold chain check", "{temperature: 4}"), (view.Title, view.Script));
        Assert.False(view.TypeChecker.IsValid("{temperature: 'warm'}"));
        // Valid script text can still yield hints for an unfinished field: "{tem" with the caret
        // at 4 offers exactly one hint, the temperature field.
        Assert.NotEmpty(view.TypeChecker.Check("{temperature: "));
        Assert.Equal(["temperature"], view.TypeChecker.GetHints("{tem", 4).Select(hint => hint.Label));

        // A script that fails the type check starts nothing.
        await presenter.OnExecute.ExecuteAsync("{temperature: 'warm'}");
        Assert.Empty(started);

        // OnCache stores the script for this start info, so a second view created afterwards for
        // the same start info opens with the cached script instead of the default.
        await presenter.OnCache.ExecuteAsync("{temperature: 9}");
        var (reopened, reopenedPresenter) = composition.CreateScriptView(ColdChainStart, launcher);
        await reopenedPresenter.OnInitialize.ExecuteAsync();
        Assert.Equal("{temperature: 9}", reopened.Script);
        // Executing a valid script starts exactly one job, and that job's state holds the script's
        // value as the number 9.
        await presenter.OnExecute.ExecuteAsync("{temperature: 9}");
        var job = composition.FindJob(Assert.Single(started));
        Assert.True(job.GetCurrentState().TryRead("temperature", out var temperature) && temperature.IsNumber(out var degrees) && degrees == 9);
        Assert.Empty(composition.Dialogs.Messages);
    }

    [Fact]
    public async Task ThePanelShowsTheVariablesAndTraceOfARunningJobAndTheEvaluatorEvaluatesAgainstThem()
    {
        var (composition, launcher) = await SignedIn();
        // Starts the app directly through the launcher. The launch must be an execution, and its
        // id is used to find the job in the composition.
        var job = composition.FindJob(Assert.IsType<AppLaunch.Execution>((await launcher.Start(ColdChain)).Otherwise(() => throw new InvalidOperationException())).StartInfo.ExecutionId);
        await job.MoveForward(Actually.No<IJobListener>());
        // While the diagnostic setting is not stored, the composition creates no panel presenter
        // for the job.
        Assert.True(composition.CreateDiagnosticPanel(job).IsNone());

        composition.StoredSettings.PutBool(Composition.SettingsKeys.DiagnosticEnabled, true);
        var presenter = composition.CreateDiagnosticPanel(job).Otherwise(() => throw new InvalidOperationException());
        // The view model is bound to the presenter and shows its state once OnInitialize has run.
        var panel = new DiagnosticPanelViewModel(presenter, composition.Resolver.Resolve<IDiagnosticPanelStrings>());
        await presenter.OnInitialize.ExecuteAsync();
        Assert.Equal("Cold chain check / Reading", panel.StepPath);
        Assert.Equal("4", Assert.IsType<SimpleVariable>(Assert.Single(panel.Variables, variable => variable.Name == "temperature")).Value);
        await presenter.PinVariable.ExecuteAsync(new VariablePath(["temperature"]));
        await presenter.SetStepTracing.ExecuteAsync(true);
        Assert.True(panel.IsTracingStep);

        // After the job moves on, OnInitialize runs again to refresh the panel. The step path then
        // shows the next step, the pin is still there, and the step log names a traced step.
        await job.MoveForward(Actually.No<IJobListener>());
        await presenter.OnInitialize.ExecuteAsync();
        Assert.Equal("Cold chain check / Verdict", panel.StepPath);
        Assert.Contains(new VariablePath(["temperature"]), panel.PinnedVariables);
        Assert.Contains(panel.Logs!, log => log.Type == DiagnosticLogType.Step && log.Source == "Too warm?");
        // Getting a variable's script value raises ExportDataToClipboard instead of returning the
        // value; Exported captures that single export.
        Assert.Equal("'Cold enough'", Exported(panel, () => presenter.GetScriptValueOf.ExecuteAsync(panel.Variables.Single(variable => variable.Name == "verdict"))));
        await presenter.ClearLogs.ExecuteAsync();
        Assert.Empty(panel.Logs!);

        // The immediate evaluator type-checks and evaluates expressions against the job's current
        // variables. With temperature 4 the job holds a Fahrenheit value of 39.2, so the
        // difference comes out as 35.2. An unknown name yields a result that mentions the name.
        var evaluator = new FlowScriptEvaluatorViewModel(panel.ImmediatePresenter!);
        await panel.ImmediatePresenter!.OnInitialize.ExecuteAsync();
        Assert.True(evaluator.TypeChecker.IsValid("fahrenheit - temperature"));
        Assert.False(evaluator.TypeChecker.IsValid("fahrenheit - 'x'"));
        await panel.ImmediatePresenter.OnEvaluate.ExecuteAsync("fahrenheit - temperature");
        Assert.Equal("35.2", evaluator.Result);
        await panel.ImmediatePresenter.OnEvaluate.ExecuteAsync("nothing + 1");
        Assert.Contains("nothing", evaluator.Result);
    }

    [Fact]
    public async Task ADesignerSessionFetchedFromTheServerLeadsThroughItsStartScriptIntoTheAppWithItsBreakpoints()
    {
        var (composition, launcher) = await SignedIn();
        var breakpoints = new BreakpointService(composition.ApplicationState);
        // The connection view is built from a designer URL carrying the organisation, app and
        // session ids. The breakpoint service is passed in so that the session's breakpoints end
        // up in it.
        var (connection, _) = composition.CreateDiagnosticConnectionView(
            new Uri($"http://127.0.0.1/?orgid={LocalServer.Northwind.Value}&appid={ColdChain.Value}&sessionid=90000000-0000-4000-8000-000000000001"),
            launcher, breakpoints);
        // The transition is raised from an action, so the test waits on a completion source with a
        // 30-second limit.
        var shown = new TaskCompletionSource<DiagnosticStartInfo>();
        connection.OnTransitionToScriptView += (_, start) => shown.SetResult(start);
        connection.Enrol(connection);
        var start = await shown.Task.WaitAsync(TimeSpan.FromSeconds(30));
        Assert.Equal((ColdChainStart.AppId, ColdChainStart.AppVersion, ColdChainStart.PackageId), (start.AppId, start.AppVersion, start.PackageId));
        // Following the session also switches the diagnostic setting on in stored settings.
        Assert.True(composition.StoredSettings.GetBool(Composition.SettingsKeys.DiagnosticEnabled).Otherwise(false));

        var (script, scriptPresenter) = composition.CreateScriptView(start, launcher);
        var started = new List<ExecutionId>();
        script.TransitionedToExecutionView += (_, e) => started.Add(e.ExecutionId);
        await scriptPresenter.OnExecute.ExecuteAsync("{temperature: 9}");
        var job = composition.FindJob(Assert.Single(started));
        // Breakpoints are applied before the job moves, so the second step forward stops at the
        // Plausible step instead of passing it.
        breakpoints.ApplyTo(job);
        await job.MoveForward(Actually.No<IJobListener>());
        await job.MoveForward(Actually.No<IJobListener>());
        Assert.True(job.IsStoppedForDiagnostic(out var stopped));
        Assert.Equal("Plausible", stopped.Step.Name);

        Assert.Empty(composition.Dialogs.Messages);
        // A session id unknown to the server leads to exactly one message dialog when the view
        // initialises.
        var (_, unknown) = composition.CreateDiagnosticConnectionView(
            new Uri($"http://127.0.0.1/?orgid={LocalServer.Northwind.Value}&appid={ColdChain.Value}&sessionid={Guid.NewGuid()}"), launcher, breakpoints);
        await unknown.OnInitialize.ExecuteAsync();
        Assert.Single(composition.Dialogs.Messages);
    }

    /// <summary>
    /// Returns a new composition, signed in and switched to the production environment, together
    /// with the launcher built for it.
    /// </summary>
    private static async Task<(Composition, Impl.Launch.ApplicationLauncher)> SignedIn()
    {
        var composition = await Composition.Create();
        await composition.SignIn();
        await composition.Switcher.SwitchTo(composition.LoginStateMemory.GetEnvironments().First(environment => environment.Environment == LocalServer.NorthwindProd));
        return (composition, (await composition.CreateApplicationLauncher()).Launcher);
    }

    private static string Exported(DiagnosticPanelViewModel panel, Func<Task> export)
    {
        // Subscribes before running the export, waits for the export to finish, and then requires
        // exactly one exported text.
        var exported = new List<string>();
        panel.ExportDataToClipboard += (_, e) => exported.Add(e.ExportedData);
        export().GetAwaiter().GetResult();
        return Assert.Single(exported);
    }
}
