using Client.Core.Tests;
using Client.Glossary;
using Client.ViewModels.Controls;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Tests;

[Collection(nameof(LocalServer))]
public sealed class ExecutionTests
{
    private static readonly AppId Inspection = new(Guid.Parse("50000000-0000-4000-8000-000000000001"));
    private static readonly AppId Order = new(Guid.Parse("50000000-0000-4000-8000-000000000002"));
    private static readonly AppId ColdChain = new(Guid.Parse("50000000-0000-4000-8000-000000000003"));

    public ExecutionTests(LocalServer server) => server.PointClientHere();

    [Fact]
    public async Task AFailedAssertionShowsItsMessageBackLeadsToTheStepAndTheValuesGoThroughTheSubWorkflowToTheEnd()
    {
        var (composition, screen) = await Open(ColdChain);
        Assert.Equal("Cold chain check", screen.View.WorkflowName);

        screen.Control<NumericViewModel>().Value = "100";
        await screen.Next();
        Assert.True(screen.Event!.TryGetError(out var error));
        Assert.Equal(("Plausible", "100 °C cannot be a fridge reading."), (error.Value.StepName, error.Value.ErrorMessage));

        await screen.Back();
        screen.Control<NumericViewModel>().Value = "3";
        await screen.Next();
        Assert.Equal(["Cold enough", "3 °C is 37.4 °F.", nameof(UserStepButtonViewModel)], screen.Texts);

        await screen.Next();
        Assert.IsType<EndDiagnosticEvent>(screen.Event);
        Assert.Empty(composition.Dialogs.Messages);
    }

    private static async Task<(Composition, ExecutionScreen)> Open(AppId app)
    {
        var composition = await Composition.Create();
        await composition.SignIn();
        await composition.Switcher.SwitchTo(composition.LoginStateMemory.GetEnvironments().First(environment => environment.Environment == LocalServer.NorthwindProd));
        var (launcher, jobs) = await composition.CreateApplicationLauncher(composition.CreateConnectorTasks());
        var launch = Assert.IsType<AppLaunch.Execution>((await launcher.Start(app)).Otherwise(() => throw new InvalidOperationException("No launch.")));
        return (composition, await composition.OpenExecution(launch.StartInfo, jobs));
    }
}
