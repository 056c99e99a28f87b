/*
 * Tests organisation and environment selection and the profile screen against the local server.
 * The first test lists and searches organisations, selects one, then lists and searches its
 * environments and opens one. It also checks that a restarted composition asks the server for
 * organisations again, and that an organisation where the default user has no environment leads
 * back to the organisation list. The second test checks that the organisation logo is downloaded
 * once, can be read, and reports unavailable after removal. The third checks the profile's user
 * data, environment switch, and a logout that is refused while queued work is unsynced.
 */
using Client.Core;
using Client.Core.Storage;
using Client.Core.Tests;
using Client.Glossary;
using Client.ViewModels;
using ElbeRix.Flow.Client.Presenter.Profile;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Tests;

[Collection(nameof(LocalServer))]
public sealed class OrganizationTests
{
    /// <summary>
    /// Sign-in name for a user in two organisations; SignIn without an argument signs in another
    /// user, as the profile test's email check shows.
    /// </summary>
    private const string Ben = "ben@example.org";
    private static readonly OrganizationId Harbour = new(Guid.Parse("10000000-0000-4000-8000-000000000002"));
    private static readonly EnvironmentId NorthwindDev = new(Guid.Parse("20000000-0000-4000-8000-000000000001"));

    public OrganizationTests(LocalServer server) => server.PointClientHere();

    /// <summary>
    /// Polls every 10 ms and fails once 10 seconds have passed.
    /// </summary>
    private static async Task Until(Func<bool> condition)
    {
        for (var waited = 0; !condition(); waited += 10)
        {
            Assert.True(waited < 10_000, "The view was not told in time.");
            await Task.Delay(10);
        }
    }

    /// <summary>
    /// Gives an empty sequence while the collection is not loaded, so polling conditions can call
    /// these at any time.
    /// </summary>
    private static IEnumerable<string> Names(OrganizationViewModel view) =>
        view.OrganizationCollection.Select(collection => collection.Organizations.Select(organization => organization.Name)).Otherwise([]);

    private static IEnumerable<string> Names(EnvironmentViewModel view) =>
        view.EnvironmentCollection.Select(collection => collection.Environments.Select(environment => environment.Name)).Otherwise([]);

    /// <summary>
    /// Reads the customer environment of the current session, and throws when there is no session.
    /// </summary>
    private static CustomerEnvironment OpenEnvironment(Composition composition) =>
        composition.ApplicationState.GetSessionStateReader().Bind(reader => reader.GetState()).Select(session => session.CustomerEnvironment)
            .Otherwise(() => throw new InvalidOperationException("No session."));

    [Fact]
    public async Task OrganisationsAndEnvironmentsShowTheServersSearchNarrowsThemAndChoosingAnEnvironmentOpensIt()
    {
        var composition = await Composition.Create();
        await composition.SignIn(Ben);
        var organizations = new OrganizationViewModel(composition.CreateOrganizationViewPresenter());
        OrganizationId? chosen = null;
        organizations.TransitionedToEnvironmentSelector += (_, organization) => chosen = organization;
        organizations.Enrol(organizations);

        await Until(() => Names(organizations).Any());
        Assert.Equal(["Northwind Field Service", "Harbour Logistics"], Names(organizations));
        Assert.True(organizations.IsSearchable);
        // The upper-case term still matches one organisation, so the search ignores case.
        organizations.OnOrganizationSearch("HARB");
        await Until(() => Names(organizations).Count() == 1);
        Assert.Equal(["Harbour Logistics"], Names(organizations));
        // Selection goes by id. Here the id is one that the search had hidden, and the event still
        // reports it.
        organizations.OnOrganizationSelected(LocalServer.Northwind);
        await Until(() => chosen is not null);
        Assert.Equal(LocalServer.Northwind, chosen);

        var environments = new EnvironmentViewModel(composition.CreateEnvironmentPresenter(LocalServer.Northwind));
        var home = false;
        environments.TransitionedToHomeView += (_, _) => home = true;
        environments.Enrol(environments);
        await Until(() => Names(environments).Any());
        Assert.Equal(["Dev", "Test", "Prod"], Names(environments));
        Assert.True(environments.HasManyOrganizations);
        // The term with a leading space and lower case still narrows the list to the one
        // environment.
        environments.OnEnvironmentSearch(" pro");
        await Until(() => Names(environments).Count() == 1);
        environments.SelectEnvironment(LocalServer.NorthwindProd);
        await Until(() => home);
        Assert.Equal(LocalServer.NorthwindProd, OpenEnvironment(composition).Environment);
        // MatchClientState runs its second function only when a client state exists, so true means
        // opening the environment created one.
        Assert.True(composition.ApplicationState.MatchClientState(() => false, _ => true));
        Assert.False(environments.IsBusy);

        // After a restart the sign-in's list is gone: it is asked of the server again.
        var restarted = await Composition.Create(composition.Folder);
        var again = new OrganizationViewModel(restarted.CreateOrganizationViewPresenter());
        again.Enrol(again);
        await Until(() => Names(again).Count() == 2);

        // An organisation the user has no environment of leads back to the organisations.
        var ann = await Composition.Create();
        await ann.SignIn();
        // The default user has no environment in this organisation, so the presenter sends the
        // view back to the organisation selector.
        var foreign = new EnvironmentViewModel(ann.CreateEnvironmentPresenter(Harbour));
        var back = false;
        foreign.TransitionedToOrganizationSelectorView += (_, _) => back = true;
        foreign.Enrol(foreign);
        await Until(() => back);
    }

    [Fact]
    public async Task TheLogoIsDownloadedOnceAndReadBack()
    {
        var composition = await Composition.Create();
        await composition.SignIn(Ben);
        var organizations = new OrganizationViewModel(composition.CreateOrganizationViewPresenter());
        organizations.Enrol(organizations);
        await Until(() => organizations.IsLogoLoadingComplete);

        var logo = organizations.OrganizationCollection.Select(collection => collection.Organizations[0].GetLogo()).Otherwise(() => throw new InvalidOperationException());
        Assert.True(await logo.IsAvailable());
        Assert.False(logo.IsLoading);
        // The first four bytes checked are the PNG file signature.
        await using (var stream = await logo.Open())
            Assert.Equal([0x89, (byte)'P', (byte)'N', (byte)'G'], new BinaryReader(stream).ReadBytes(4));

        // After the stored logo is removed, a new view reports logo loading complete as soon as
        // its collection arrives. The earlier logo handle then reports itself unavailable.
        await composition.LogoStorage.Remove(LocalServer.Northwind);
        var again = new OrganizationViewModel(composition.CreateOrganizationViewPresenter());
        again.Enrol(again);
        await Until(() => again.OrganizationCollection.IsSome());
        Assert.True(again.IsLogoLoadingComplete);
        Assert.False(await logo.IsAvailable());
    }

    [Fact]
    public async Task TheProfileShowsTheUserSwitchesEnvironmentAndLogsOutAskingFirstWhileWorkIsUnsynced()
    {
        var composition = await Composition.Create();
        await composition.SignIn();
        var environments = new EnvironmentViewModel(composition.CreateEnvironmentPresenter(LocalServer.Northwind));
        environments.Enrol(environments);
        environments.SelectEnvironment(LocalServer.NorthwindProd);
        await Until(() => composition.ApplicationState.MatchClientState(() => false, _ => true));

        // The two strings are passed to the profile as version texts.
        var profile = new ProfileViewModel(composition.CreateProfilePresenter(), "1.0", "2");
        OrganizationId? switching = null;
        profile.TransitionedToEnvironmentSelectorView += (_, organization) => switching = organization;
        profile.Enrol(profile);
        Assert.Equal(("AE", "Ann Example", LocalServer.Ann), (profile.UserInitials, profile.UserName, profile.Email));
        await Until(() => profile.HasSeveralEnvironments);
        Assert.False(profile.HasSeveralOrganizations);
        profile.ChangeEnvironment();
        await Until(() => switching is not null);
        Assert.Equal(LocalServer.Northwind, switching);

        var unsynced = composition.Resolver.Resolve<IProfileViewStrings>().UnsyncedWorkText;
        // Work queued with Error status counts as unsynced. The environment switch and the logout
        // each show the unsynced text, and the session stays on the production environment.
        await composition.QueueWork(QueuedExecutionEntityStatus.Error);
        environments.SelectEnvironment(NorthwindDev);
        profile.Logout();
        await Until(() => composition.Dialogs.Messages.Count == 2);
        Assert.Equal([unsynced, unsynced], composition.Dialogs.Messages);
        Assert.Equal(LocalServer.NorthwindProd, OpenEnvironment(composition).Environment);
        Assert.False(composition.LogOut.LoginViewShown);

        // With the queued work now Skipped, nothing blocks the logout. After LoggedOut completes,
        // no session is stored.
        await composition.QueueWork(QueuedExecutionEntityStatus.Skipped);
        profile.Logout();
        await Until(() => composition.LogOut.LoginViewShown);
        await composition.LogOut.LoggedOut;
        Assert.True((await composition.SessionStorage.Read()).IsNone());
    }
}
