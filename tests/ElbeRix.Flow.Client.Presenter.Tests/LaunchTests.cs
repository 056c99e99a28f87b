/*
 * Tests the application launcher after signing in and switching to the server's production
 * environment. The first test checks that a start creates a running execution, and that a second
 * start returns the same execution. It also checks that the app is stored as recent, that a
 * restart replaces the execution and ends the old job, and that a stop ends the new one. The
 * second test checks that a navigable app's start carries its version reference and package, and
 * that an unknown app id gives no launch but one dialog message, without showing the login view.
 */
using Client.Core.Tests;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Impl.Home;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Tests;

[Collection(nameof(LocalServer))]
public sealed class LaunchTests
{
    private static readonly AppId Inspection = new(Guid.Parse("50000000-0000-4000-8000-000000000001"));
    private static readonly AppId Dashboard = new(Guid.Parse("50000000-0000-4000-8000-000000000007"));

    public LaunchTests(LocalServer server) => server.PointClientHere();

    [Fact]
    public async Task AStartCreatesAnExecutionWhichTheNextStartTakesUpARestartReplacesAndAStopEnds()
    {
        var composition = await Composition.Create();
        await composition.SignIn();
        // The environment switch comes before CreateApplicationLauncher; First throws if the
        // production environment is not among the stored environments.
        await composition.Switcher.SwitchTo(composition.LoginStateMemory.GetEnvironments().First(environment => environment.Environment == LocalServer.NorthwindProd));
        var (launcher, jobs) = await composition.CreateApplicationLauncher();

        var started = ExecutionOf(await launcher.Start(Inspection));
        Assert.True(jobs.HasLocalRunningJob(started));
        Assert.Equal(started, ExecutionOf(await launcher.Start(Inspection)));
        // Recent apps are read through a new service built on the stored settings and the current
        // session's environment key, so this checks what was persisted, not an in-memory list.
        Assert.Equal([Inspection], new RecentApplicationService(composition.StoredSettings,
            new global::Client.Core.EnvironmentKeyProvider(composition.ApplicationState.GetSessionStateReader).GetCurrentEnvironmentKey()).GetRecentApplications());

        var restarted = ExecutionOf(await launcher.Restart(Inspection));
        Assert.NotEqual(started, restarted);
        Assert.False(jobs.HasLocalRunningJob(started));

        await launcher.Stop(Inspection);
        Assert.False(jobs.HasLocalRunningJob(restarted));
        Assert.Empty(composition.Dialogs.Messages);
    }

    [Fact]
    public async Task ANavigableAppLeadsToItsViewAndAnUnknownAppShowsItsFailure()
    {
        var composition = await Composition.Create();
        await composition.SignIn();
        await composition.Switcher.SwitchTo(composition.LoginStateMemory.GetEnvironments().First(environment => environment.Environment == LocalServer.NorthwindProd));
        var (launcher, _) = await composition.CreateApplicationLauncher();

        // Otherwise throws when there is no launch; IsType then fails unless the launch is the
        // NavApp case.
        var navApp = Assert.IsType<AppLaunch.NavApp>((await launcher.Start(Dashboard)).Otherwise(() => throw new InvalidOperationException("No launch.")));
        Assert.Equal((Dashboard, LocalServer.FieldService), (navApp.StartParameters.AppVersionReference.AppId, navApp.StartParameters.ApplicationPackageId));

        Assert.True((await launcher.Start(new AppId(Guid.NewGuid()))).IsNone());
        Assert.Single(composition.Dialogs.Messages);
        Assert.False(composition.LogOut.LoginViewShown);
    }

    /// <summary>
    /// Unwraps the launch, throwing when there is none, and fails the test unless it is the
    /// Execution case; it returns that execution's id.
    /// </summary>
    private static ExecutionId ExecutionOf(IMaybe<AppLaunch> launch) =>
        Assert.IsType<AppLaunch.Execution>(launch.Otherwise(() => throw new InvalidOperationException("No launch."))).StartInfo.ExecutionId;
}
