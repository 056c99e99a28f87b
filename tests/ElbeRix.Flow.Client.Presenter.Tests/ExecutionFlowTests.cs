/*
 * Runs the Cold chain app through the execution screen helper from ExecutionTests against the
 * shared local server. The first test turns diagnostics on and sets a breakpoint on the Plausible
 * step before the run starts. It then checks that a dependent value recalculates from the input,
 * that the run stops at the breakpoint with the panel following, and that moving forward finishes
 * the run. The second test checks that quitting first asks a question, and that only a yes ends
 * the execution and removes the job.
 */
using Client.Core.Execution;
using Client.Core.Tests;
using Client.Glossary;
using Client.ViewModels.Controls;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Diagnostic;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Tests;

[Collection(nameof(LocalServer))]
public sealed class ExecutionFlowTests
{
    private static readonly AppId ColdChain = new(Guid.Parse("50000000-0000-4000-8000-000000000003"));
    /// <summary>
    /// Id of the step named Plausible. The breakpoint is set by this id, and the stop reports the
    /// step's name.
    /// </summary>
    private static readonly Guid Plausible = Guid.Parse("5ddf668e-11d0-49ed-8117-811441f79431");

    public ExecutionFlowTests(LocalServer server) => server.PointClientHere();

    [Fact]
    public async Task ADependentDataSourceRunsAgainTheDesignersBreakpointStopsTheRunWithThePanelOpenAndAutoForwardMovesOn()
    {
        // The factory runs on the composition before the app starts, so the setting and the
        // breakpoint are in place when the screen opens.
        var (_, screen) = await ExecutionTests.Open(ColdChain, composition =>
        {
            composition.StoredSettings.PutBool(Composition.SettingsKeys.DiagnosticEnabled, true);
            var breakpoints = new BreakpointService(composition.ApplicationState);
            breakpoints.SetBreakpoints([Plausible]);
            return breakpoints;
        });
        // The panel appears asynchronously, so the test waits for it.
        await screen.Until(() => screen.View.DiagnosticPanelViewModel.IsSome());
        Assert.True(screen.View.CanToggleDiagnosticMode);
        var panel = screen.View.DiagnosticPanelViewModel.Otherwise(() => throw new InvalidOperationException("No panel."));
        Assert.Equal("39.2 °F", screen.Texts[1]);

        var reading = screen.Control<NumericViewModel>();
        // Changing the reading to 3 recomputes the second text from 39.2 °F to 37.4 °F (3 × 1.8 +
        // 32). The input control is the same instance afterwards, so the step was updated rather
        // than rebuilt.
        reading.Value = "3";
        await screen.Until(() => screen.Texts[1] == "37.4 °F");
        Assert.Same(reading, screen.Control<NumericViewModel>());

        await screen.Next();
        // TryGetBreakPointName takes refs, so both values start as placeholders. After the call,
        // the type shows the stop came from an assertion step.
        var (stepName, type) = ((string?)null, BreakPointType.Event);
        Assert.True(screen.Event!.TryGetBreakPointName(ref stepName, ref type));
        Assert.Equal(("Plausible", BreakPointType.Assertion), (stepName, type));
        await screen.Until(() => panel.StepPath == "Cold chain check / Plausible");

        // Moving forward from the diagnostic view passes the breakpoint and shows the sub-workflow
        // step, and the run then reaches its end event.
        await screen.Moving(screen.View.DiagnosticViewModel.Otherwise(() => throw new InvalidOperationException()).MoveForward);
        Assert.Equal(["Cold enough", "3 °C is 37.4 °F.", nameof(UserStepButtonViewModel)], screen.Texts);
        await screen.Until(() => screen.Event is EndDiagnosticEvent);
    }

    [Fact]
    public async Task QuittingAsksFirstAndOnYesEndsTheExecution()
    {
        var (composition, screen) = await ExecutionTests.Open(ColdChain);
        // Without the diagnostic setting, diagnostic mode cannot be toggled.
        Assert.False(screen.View.CanToggleDiagnosticMode);
        var wentHome = false;
        screen.View.TransitionedToHomeView += (_, _) => wentHome = true;

        // With questions answered no, quitting only shows the question and leaves the screen where
        // it is.
        composition.Dialogs.AnswerQuestions(false);
        screen.View.Quit();
        await screen.Until(() => composition.Dialogs.Messages.Count == 1);
        Assert.Equal("Do you want to stop this app? What you entered is lost.", composition.Dialogs.Messages[0]);

        // A yes leads home, clears the screen once, and removes the job from both the stored and
        // the in-memory job state.
        composition.Dialogs.AnswerQuestions(true);
        screen.View.Quit();
        await screen.Until(() => wentHome);
        Assert.Single(screen.Cleared);
        var jobs = composition.ApplicationState.GetJobContainer().Otherwise(() => throw new InvalidOperationException());
        Assert.True(jobs.GetStorageState().GetExecutionId(ColdChain).IsNone());
        Assert.Empty(jobs.GetMemoryState().Jobs);
    }
}
