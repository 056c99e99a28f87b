/*
 * Covers how the client decides where it starts. The two link parsers turn a start argument or a
 * page address into a link that names the organisation and the app. ApplicationStartPicker picks
 * the login or home view from the stored application state.
 */
using Client.Core.Tests;
using ElbeRix.Flow.Client.Presenter.Impl;
using ElbeRix.Flow.Client.Presenter.Impl.Links;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Tests;

[Collection(nameof(LocalServer))]
public sealed class StartTests
{
    public StartTests(LocalServer server) => server.PointClientHere();

    [Fact]
    public void AStartArgumentOrPageAddressIsALinkWhenItNamesOrganisationAndApp()
    {
        var (organization, app, version, component) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
        // The component versions travel as a JSON object that maps each component id to its
        // version, escaped so that it fits in one query value.
        var components = Uri.EscapeDataString($"{{\"{component}\":\"{version}\"}}");

        var link = new RegistryLinkParser(new LinkFactory()).Parse($"nccloud://start?orgid={organization}&appid={app}&appv={version}&compv={components}")
            .Otherwise(() => throw new InvalidOperationException("No link."));
        Assert.Equal((organization, app, version, true), (link.OrganizationId, link.AppId.Value, link.AppVersion.Otherwise(default(global::Client.Glossary.AppVersion)).Value, link.AppPackageId.IsNone()));
        Assert.Equal(version, link.ComponentVersions.Otherwise([])[component]);

        // Neither an address with another scheme nor a start link without an organisation id
        // yields a link.
        Assert.True(new RegistryLinkParser(new LinkFactory()).Parse("net.tcp://127.0.0.1:8000/designer").IsNone());
        Assert.True(new RegistryLinkParser(new LinkFactory()).Parse($"nccloud://start?appid={app}").IsNone());
        Assert.True(new UrlLinkParser(new LinkFactory()).Parse($"https://client.test/?orgid={organization}&appid={app}&packid=none").TryGetValue(out var page)
            && page.AppPackageId.IsNone());
    }

    [Fact]
    public async Task TheClientStartsAtHomeInAnOpenEnvironmentElseAtTheLoginEndingASignInWithoutOne()
    {
        // Records which of the picker's two callbacks ran and returns it as login or home.
        string Start(Composition c)
        {
            var to = "";
            new ApplicationStartPicker(c.ApplicationState, c.Switcher).Switch(() => to = "login", () => to = "home");
            return to;
        }
        var composition = await Composition.Create();
        Assert.Equal("login", Start(composition));

        // A sign-in alone, with no environment chosen, still starts at the login, and afterwards
        // the session reader is empty.
        await composition.SignIn();
        Assert.Equal("login", Start(composition));
        Assert.True(composition.ApplicationState.GetSessionStateReader().IsNone());

        await composition.SignIn();
        await composition.Switcher.SwitchTo(composition.LoginStateMemory.GetEnvironments().First());
        // Only after switching to an environment does a new composition over the same folder start
        // at home.
        Assert.Equal("home", Start(await Composition.Create(composition.Folder)));
    }
}
