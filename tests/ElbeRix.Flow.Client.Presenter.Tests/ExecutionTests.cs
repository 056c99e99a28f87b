/*
 * Runs three sample apps end to end through the execution screen: a failed assertion and going
 * back in Cold chain; a required field, scanning, pause and resume in Inspection; and a machine
 * step answered by connector tasks in Order. Open holds the setup that the flow and grid tests
 * share. It signs in, switches to the production environment and builds a launcher wired with
 * connector tasks, then launches the app on a screen whose Reopen starts the same app again.
 */
using Client.Core.Tests;
using Client.Glossary;
using Client.ViewModels.Controls;
using Client.ViewModels.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Execution.Scanning;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Tests;

[Collection(nameof(LocalServer))]
public sealed class ExecutionTests
{
    /// <summary>
    /// Internal because the grid tests open the same app.
    /// </summary>
    internal static readonly AppId Inspection = new(Guid.Parse("50000000-0000-4000-8000-000000000001"));
    private static readonly AppId Order = new(Guid.Parse("50000000-0000-4000-8000-000000000002"));
    private static readonly AppId ColdChain = new(Guid.Parse("50000000-0000-4000-8000-000000000003"));

    public ExecutionTests(LocalServer server) => server.PointClientHere();

    [Fact]
    public async Task AFailedAssertionShowsItsMessageBackLeadsToTheStepAndTheValuesGoThroughTheSubWorkflowToTheEnd()
    {
        var (composition, screen) = await Open(ColdChain);
        Assert.Equal("Cold chain check", screen.View.WorkflowName);

        // A reading of 100 fails the Plausible assertion. The error event carries the step's name
        // and message, and Back returns to the input step.
        screen.Control<NumericViewModel>().Value = "100";
        await screen.Next();
        Assert.True(screen.Event!.TryGetError(out var error));
        Assert.Equal(("Plausible", "100 °C cannot be a fridge reading."), (error.Value.StepName, error.Value.ErrorMessage));

        await screen.Back();
        screen.Control<NumericViewModel>().Value = "3";
        await screen.Next();
        // With a reading of 3 the run passes into the sub workflow, whose step shows the verdict,
        // the converted value and a button.
        Assert.Equal(["Cold enough", "3 °C is 37.4 °F.", nameof(UserStepButtonViewModel)], screen.Texts);

        await screen.Next();
        Assert.IsType<EndDiagnosticEvent>(screen.Event);
        Assert.Empty(composition.Dialogs.Messages);
    }

    [Fact]
    public async Task AnEmptyRequiredFieldIsRefusedAScanFillsTheInputTheInputsComeBackAfterAPauseAndResumeFromTheSavedState()
    {
        var (composition, screen) = await Open(Inspection);
        Assert.Equal("Inspection of Harbour Bakery", screen.Texts[0]);
        Assert.Contains(nameof(DatePickerViewModel), screen.Texts);

        // Clicking the step's button while the required text is empty marks the field with an
        // error and keeps the same step.
        var visit = screen.Step;
        screen.Control<UserStepButtonViewModel>().Click();
        await screen.Until(() => screen.Control<TextInputViewModel>().HasError);
        Assert.Equal("Please fill in this field.", screen.Control<TextInputViewModel>().ErrorText);
        Assert.Same(visit, screen.Step);

        // A scanned value fills the text input.
        screen.Step.OnScanned(new ScannedValue("Ann"));
        await screen.Until(() => screen.Control<TextInputViewModel>().Value == "Ann");
        screen.Control<CheckBoxViewModel>().IsChecked = true;
        screen.Control<BinaryOptionViewModel>().OptionTwoSelected = true;
        await screen.Next();
        Assert.Contains(nameof(GridTableViewModel), screen.Texts);

        // Pausing clears the screen once. Reopen launches the app again, and it resumes from the
        // saved state at the grid step.
        await screen.Pause();
        Assert.Single(screen.Cleared);
        var resumed = await screen.Reopen();
        Assert.Contains(nameof(GridTableViewModel), resumed.Texts);

        // Going back restores the inputs entered before the pause; the binary option's choice is
        // compared by its label.
        await resumed.Back();
        Assert.Equal(("Ann", true, "Failed"), (resumed.Control<TextInputViewModel>().Value, resumed.Control<CheckBoxViewModel>().IsChecked,
            resumed.Control<BinaryOptionViewModel>().OptionTwoSelected ? resumed.Control<BinaryOptionViewModel>().OptionTwo : ""));
        // Three moves forward from the input step reach the end event.
        await resumed.Next();
        await resumed.Next();
        await resumed.Next();
        Assert.IsType<EndDiagnosticEvent>(resumed.Event);
    }

    [Fact]
    public async Task AMachineStepIsAnsweredByItsConnectorTaskAndAFailingOneShowsTheConnectorsMessage()
    {
        var (composition, screen) = await Open(Order);
        Assert.Null(screen.Event);
        Assert.Equal("Order for Harbour Bakery", screen.Texts[0]);

        // The first Next runs a machine step whose connector task fails. The error shows the
        // connector's status and message, and going back stays possible.
        await screen.Next();
        Assert.True(screen.Event!.TryGetError(out var error));
        Assert.Equal(("Add line", "[400] The argument 'product' is missing."), (error.Value.StepName, error.Value.ErrorMessage));
        Assert.True(screen.View.CanGoBack);
        Assert.Empty(composition.Dialogs.Messages);
    }

    /// <summary>
    /// Signs in, opens the environment and starts the app (its screen with the break points made for the
    /// composition, if any); the screen's Reopen starts it again.
    /// </summary>
    internal static async Task<(Composition, ExecutionScreen)> Open(AppId app, Func<Composition, IBreakpointService>? breakpoints = null)
    {
        var composition = await Composition.Create();
        await composition.SignIn();
        await composition.Switcher.SwitchTo(composition.LoginStateMemory.GetEnvironments().First(environment => environment.Environment == LocalServer.NorthwindProd));
        // CreateConnectorTasks gives the launcher the tasks that answer machine steps, and the
        // returned jobs are handed on to each screen.
        var (launcher, jobs) = await composition.CreateApplicationLauncher(composition.CreateConnectorTasks());
        // Start is a local function so that it can set itself as the screen's Reopen. The
        // breakpoint factory is called on every start, so each screen gets its own service.
        async Task<ExecutionScreen> Start()
        {
            var launch = Assert.IsType<AppLaunch.Execution>((await launcher.Start(app)).Otherwise(() => throw new InvalidOperationException("No launch.")));
            var screen = await composition.OpenExecution(launch.StartInfo, jobs, breakpoints?.Invoke(composition));
            screen.Reopen = Start;
            return screen;
        }
        return (composition, await Start());
    }
}
