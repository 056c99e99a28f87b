/*
 * Runs the whole client composition end to end against the shared local test server. A fresh
 * installation starts at login, and a scripted browser sign-in leads to environment selection and
 * a session. The home view then lists the server's packages. The composition is built twice over
 * the same temporary folder to show that the session stored on disk survives a restart. Create
 * supplies each host service through a fake injector resolver answered from member name and value
 * pairs.
 */
using Client.Core;
using Client.Core.Authentication;
using Client.Core.Network;
using Client.Core.Network.Resilience;
using Client.Core.Storage;
using Client.Core.Tests;
using Client.Glossary;
using Client.Shared.Composition;
using Client.ViewModels;
using Client.Core.Telemetry;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Contextual;
using ElbeRix.Flow.Client.Presenter.Impl;
using ElbeRix.Flow.Client.Presenter.Impl.Network;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.Network;
using ElbeRix.Flow.Client.Presenter.Tests;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;
using Telemetry;

namespace Client.Shared.Composition.Tests;

/// <summary>
/// Joins the LocalServer collection, and the constructor points the client at that server before
/// the test runs.
/// </summary>
[Collection(nameof(LocalServer))]
public sealed class CompositionTests
{
    public CompositionTests(LocalServer server) => server.PointClientHere();

    [Fact]
    public async Task ANewInstallationStartsAtTheLoginASignInOpensHomeWithTheServersPackagesAndARestartKeepsTheSession()
    {
        var folder = Directory.CreateTempSubdirectory("composition-tests").FullName;
        var composition = await Create(folder);
        // Records which of the two callbacks the picker chose; a new installation with no session
        // is expected to go to login.
        var start = "";
        new ApplicationStartPicker(composition.GetAppStateReader(), composition.GetApplicationStateSwitcher()).Switch(() => start = "login", () => start = "home");
        Assert.Equal(("login", false), (start, composition.HasSession()));

        var login = new LoginViewModel(composition.GetLoginViewPresenter());
        OrganizationId? toEnvironmentsOf = null;
        // The login presenter reports the chosen organization through this event, and that
        // organization is needed to build the environment presenter next.
        login.TransitionedToEnvironmentSelector += (_, organization) => toEnvironmentsOf = organization;
        login.Enrol(login);
        // Running the login command goes through the browser opener, which signs in with the
        // credentials set up in Create.
        await composition.GetLoginViewPresenter().OnLogin.ExecuteAsync();
        var environments = new EnvironmentViewModel(composition.GetEnvironmentPresenter(toEnvironmentsOf!.Value));
        environments.Enrol(environments);
        // Environments load asynchronously, so the test polls until the collection is present
        // before selecting one.
        await WaitFor(() => environments.EnvironmentCollection.IsSome());
        environments.SelectEnvironment(LocalServer.NorthwindProd);
        // Selecting the environment establishes the session asynchronously as well, so this also
        // waits.
        await WaitFor(composition.HasSession);

        var strings = composition.GetTranslatedStringsResolver();
        var home = new HomeViewModel(composition.GetHomeViewPresenter(), new SingleTranslationResolver<IHomeViewStrings>(strings, true),
            new SingleTranslationResolver<IContextualMenuStrings>(strings, true));
        home.Enrol(home);
        await composition.GetHomeViewPresenter().OnInitialize.ExecuteAsync(InitializationMode.FirstTime);
        Assert.Contains(LocalServer.FieldService, home.ApplicationPackageCollection.ApplicationPackages.Select(package => package.Id));

        // A second composition over the same folder reads the stored session back, standing for an
        // application restart.
        Assert.True((await Create(folder)).HasSession());
    }

    /// <summary>
    /// Polls every 50 ms for at most 100 tries, about five seconds, and returns quietly on timeout
    /// so the following assertion reports the failure.
    /// </summary>
    private static async Task WaitFor(Func<bool> condition)
    {
        for (var tries = 0; !condition() && tries < 100; tries++)
            await Task.Delay(50);
    }

    /// <summary>
    /// The composition of an installation kept in the folder, with the host's parts of the test's own.
    /// </summary>
    private static ValueTask<CompositionService<StorageResolver>> Create(string folder)
    {
        var browser = new FormBrowserOpener();
        browser.SignInAs(LocalServer.Ann, "flow");
        // Created on first request and then reused, so the reader and writer entries share one
        // container.
        IInteractiveAuthenticationContainer? interactiveAuthentication = null;
        Func<ApplicationStateContainer, IInteractiveAuthenticationContainer> getInteractiveAuthentication = state =>
            interactiveAuthentication ??= new DefaultInteractiveAuthenticationContainerFactory().Create(state);
        var telemetry = new FlowTelemetrySession();
        var resolver = Fake.Of<IInjectorResolver>(
            ("GetLogger", Fake.Of<IExceptionCaughtLogger>()),
            ("GetLanguageCode", "en-GB"),
            ("CreateDefaultSettings", new DefaultSettings("en-GB")),
            ("GetSettingsKeyCollection", new SettingsKeyCollection("LanguageKey", "AutoLoadWorkflowsKey", "KeyboardCompatibility", "KeepAlive", "ErrorVibrate",
                "ErrorSound", "diagnosticEnabled", "soundOnCheckpoint", "GPSPosition", "ShowWorkflowAnimations", "AutoFocusInputField", "TestTextFocusable",
                "fullscreenMode", "NumberOfGridRows", "SuffixKey", "ScannerWedgeMode", "UserStepExpandedPerDefault", "ThemeKey")),
            ("GetHttpFactory", new ClientHttpFactory(new SocketsHttpHandler())),
            ("GetCallbackUrl", "nccloud://openid"),
            ("GetAuthenticationInvoker", new AuthenticationBrowserInvokerHandler(browser)),
            ("CreateLogOutInvoker", (IAppSource source) => new TestLogOutInvoker(source)),
            ("GetDialogViewerBroadcaster", new TestDialogViewer()),
            ("GetUiThreadRunner", new InlineUiThreadRunner()),
            ("CreateInstallationSelection", new TestInstallationSelection()),
            ("GetDeviceConnectivityProvider", Fake.Of<IDeviceConnectivityProvider>(("GetCurrent", new DeviceConnectivity(NetworkReachability.InternetAccess, [])))),
            ("GetAppForegroundStateProvider", new AlwaysForegroundStateProvider()),
            ("GetInteractiveEncryptionService", new DefaultClientInteractiveEncryptionService()),
            ("GetInteractiveAuthenticationReader", getInteractiveAuthentication),
            ("GetInteractiveAuthenticationWriter", getInteractiveAuthentication),
            ("CreateFlowScriptLocalStorageProvider", (IPersistentStorage storage, IEnvironmentKeyProvider keys) => new FlowScriptLocalStorageProvider(storage, keys)),
            ("GetTelemetry", FlowTelemetryBuilder.CreateFlowTelemetry(telemetry, new TelemetryOrganizationProvider())),
            ("GetTelemetrySessionReader", telemetry),
            ("GetTelemetrySessionWriter", telemetry),
            ("GetClientVersion", "1.0.0"),
            ("GetDiagnosticConnectionHandler", Actually.No<IDiagnosticConnectionHandler>()));
        // Storage lives in a subfolder and the session in session.json under the test folder,
        // which lets the second Create find the session; settings are kept in memory only.
        return CompositionServiceFactory.Create(new PersistentStorageFactory(Path.Combine(folder, "storage"), new FileSessionStorage(Path.Combine(folder, "session.json")),
            new MemorySettingsStore()), resolver, Installation.Live, ClientType.Web);
    }
}
