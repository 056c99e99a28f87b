/*
 * Signs users in against a local test server shared through the LocalServer collection and checks
 * what the client keeps and shows. The first test covers the stored session and where navigation
 * goes next. The second covers a refused password, which shows its message and stores nothing. The
 * third covers a failed call whose message depends on whether the server cannot be reached or
 * rejects the token, the latter ending in a logout.
 */
using Client.Core;
using Client.Core.Login;
using Client.Core.Network.Endpoints;
using Client.Core.Tests;
using Client.Glossary;
using Client.ViewModels;
using ElbeRix.Flow.Client.Presenter.Impl.Org;
using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Tests;

/// <summary>
/// Tests in the same xUnit collection do not run in parallel, which matters because a test here
/// changes the process-wide base address variable.
/// </summary>
[Collection(nameof(LocalServer))]
public sealed class SignInTests
{
    private const string Ben = "ben@example.org";

    private readonly LocalServer _server;

    public SignInTests(LocalServer server)
    {
        _server = server;
        // Each test starts pointed at the local server, because the failed-call test moves the
        // base address elsewhere for a while.
        server.PointClientHere();
    }

    [Fact]
    public async Task ASignInStoresTheSessionAndLeadsToTheOrganisationsOrTheOneOrganisationsEnvironments()
    {
        var composition = await Composition.Create();

        var ben = await composition.SignIn(Ben);

        Assert.True(ben.ToOrganizations);
        var stored = (await composition.SessionStorage.Read()).Otherwise(() => throw new InvalidOperationException("No session stored."));
        Assert.Equal(Ben, stored.TokenState.GetEmailOfUser().Otherwise(""));
        // The first branch returns false and the second true, so the assertion requires
        // MatchClientState to take its first branch right after sign-in.
        Assert.False(composition.ApplicationState.MatchClientState(() => false, _ => true));
        Assert.False(ben.View.IsBusy);

        // For Ann the sign-in skips the organisation list and leads straight to Northwind's
        // environments.
        var ann = await (await Composition.Create()).SignIn(LocalServer.Ann);
        Assert.Equal((false, LocalServer.Northwind), (ann.ToOrganizations, ann.ToEnvironmentsOf));
    }

    [Fact]
    public async Task AWrongPasswordIsRefusedWithItsMessageAndStoresNothing()
    {
        var composition = await Composition.Create();
        var transitions = 0;
        var presenter = composition.CreateLoginPresenter(Ben, "wrong");
        var view = new LoginViewModel(presenter);
        view.TransitionedToOrganizationSelectorView += (_, _) => transitions++;
        view.Enrol(view);

        await presenter.OnLogin.ExecuteAsync();

        Assert.Equal(0, transitions);
        Assert.Equal(["Sign-in failed: The user name or password is wrong."], composition.Dialogs.Messages);
        Assert.True((await composition.SessionStorage.Read()).IsNone());
        Assert.False(view.IsBusy);
    }

    [Fact]
    public async Task AFailedCallShowsItsMessageAndARefusedSessionEndsInTheLoginView()
    {
        var composition = await Composition.Create();
        await composition.SignIn(Ben);
        var environments = new CustomerEnvironmentsProvider(new CustomerEnvironmentService(composition.Channel, new CloudRequests()));
        var dispatcher = composition.CreateLaunchErrorDispatcher();
        var mask = new LoginViewModel(composition.CreateLoginPresenter());
        var token = composition.ApplicationState.GetSessionStateReader().Bind(reader => reader.GetState())
            .Select(session => session.TokenState).Otherwise(() => throw new InvalidOperationException("Not signed in."));
        var tokenState = token;
        // The lambda captures tokenState as a variable, so reassigning it below changes what the
        // second ExecuteAsync sends without building the action again.
        var call = composition.Actions.Create(mask, dispatcher, async () =>
        {
            try
            {
                await environments.GetEnvironments(tokenState, CancellationToken.None);
            }
            catch (Exception exception)
            {
                throw composition.Failures.Create(exception);
            }
        });

        // Pointing the base address at a loopback port with no server makes the call fail to
        // connect, which must show the offline text and leave the user signed in.
        Environment.SetEnvironmentVariable(InstallationAddressResolver.BaseAddressVariable, "http://127.0.0.1:9");
        await call.ExecuteAsync();
        Assert.Equal([composition.Resolver.Resolve<IFailureStrings>().Offline], composition.Dialogs.Messages);
        Assert.False(composition.LogOut.LoginViewShown);
        _server.PointClientHere();

        // The server refuses a changed access token, which must show the session-expired text, log
        // out, clear the stored session and release the busy state of the mask.
        tokenState = token with { AccessToken = new AccessToken("refused") };
        await call.ExecuteAsync();
        // Awaiting LoggedOut lets the logout finish before its effects are checked.
        await composition.LogOut.LoggedOut;
        Assert.Equal(composition.Resolver.Resolve<IFailureStrings>().SessionExpired, composition.Dialogs.Messages[^1]);
        Assert.True(composition.LogOut.LoginViewShown);
        Assert.True((await composition.SessionStorage.Read()).IsNone());
        Assert.False(mask.IsBusy);
    }
}
