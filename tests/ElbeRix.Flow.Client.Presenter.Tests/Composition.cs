using Client.Core;
using Client.Core.Network;
using Client.Core.Network.Endpoints;
using Client.Core.Session;
using Client.Core.Telemetry;
using Client.Core.Tests;
using Client.Glossary;
using Client.ViewModels;
using ElbeRix.Flow.Client.Presenter.Impl;
using ElbeRix.Flow.Client.Presenter.Impl.Languages;
using ElbeRix.Flow.Client.Presenter.Impl.Login;
using ElbeRix.Flow.Client.Presenter.Impl.Login.Oidc;
using ElbeRix.Flow.Client.Presenter.Impl.Org;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Strings;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;
using Telemetry;

namespace ElbeRix.Flow.Client.Presenter.Tests;

/// <summary>
/// The shared services built as 011's composition builds them, over a session stored in a temporary
/// folder and the server stand-in; the host's parts (dialogs, UI thread, browser, log-out) are the
/// test's own.
/// </summary>
public sealed partial class Composition
{
    public const Installation Installation = global::Client.Core.Installation.Live;

    public string Folder { get; }
    public FileSessionStorage SessionStorage { get; }
    public ApplicationStateContainer ApplicationState { get; }
    public StringsResolver Resolver { get; } = new();
    public TestDialogViewer Dialogs { get; } = new();
    public InlineUiThreadRunner Ui { get; } = new();
    public List<Exception> Caught { get; } = [];
    public FormBrowserOpener Browser { get; } = new();
    public MemorySettingsStore SettingsStore { get; } = new();
    public PresenterActionFactory Actions { get; }
    public FailureMessageFactory Failures { get; }
    public LoggingOutState LoggingOutState { get; } = new();
    public LoginStateMemory LoginStateMemory { get; } = new();
    public SessionStateSwitcher Switcher { get; }
    public TestLogOutInvoker LogOut { get; }
    public IRemoteChannel Channel { get; }

    private Composition(string folder, FileSessionStorage sessionStorage, ApplicationStateContainer applicationState)
    {
        Folder = folder;
        SessionStorage = sessionStorage;
        ApplicationState = applicationState;
        Actions = new PresenterActionFactory(Caught.Add);
        Failures = new FailureMessageFactory(Resolver);
        Switcher = new SessionStateSwitcher(applicationState, new EnvironmentSelection(), Fake.Of<ICleanupService>());
        LogOut = new TestLogOutInvoker(new LogOutSource(LoggingOutState, Switcher));
        Channel = new RemoteChannel(new HttpMessageInvoker(new SocketsHttpHandler()), new InstallationAddressResolver(),
            new CurrentSession(applicationState), null, OidcServer.ClientIdOfDesktop);
    }

    /// <summary>
    /// A composition over a new temporary folder, or over the folder of an earlier one (a restart).
    /// </summary>
    public static async Task<Composition> Create(string? folder = null)
    {
        folder ??= Directory.CreateTempSubdirectory("presenter-tests").FullName;
        var sessionStorage = new FileSessionStorage(Path.Combine(folder, "session.json"));
        var telemetry = new FlowTelemetrySession();
        return new Composition(folder, sessionStorage, await ApplicationStateContainer.Create(sessionStorage, new SessionTelemetryHandler(telemetry, telemetry,
            FlowTelemetryBuilder.CreateFlowTelemetry(telemetry, new TelemetryOrganizationProvider()), sessionStorage),
            IOFilePersistentStorage.Create(Path.Combine(folder, "storage"))));
    }

    /// <summary>
    /// The login presenter as 011's CreateLoginPresenter builds it, with the browser signing in as the user.
    /// </summary>
    public LoginViewPresenter CreateLoginPresenter(string user = LocalServer.Ann, string password = "flow")
    {
        Browser.SignInAs(user, password);
        var bridge = new LoginViewBridge(new ExceptionCatcher(new CaughtLogger(Caught)), Switcher, CreateLoginService(), LoginStateMemory,
            new CustomerEnvironmentsProvider(new CustomerEnvironmentService(Channel, new CloudRequests())),
            new TestInstallationSelection(), Failures, Resolver);
        return new LoginViewPresenter(bridge, bridge, LoggingOutState, new LanguageService(Resolver, SettingsStore),
            new ErrorDispatcher(new ErrorMessageConsequenceHandler(Dialogs), new NullConsequenceHandler<LoggedOutConsequence>()),
            Ui, Actions);
    }

    private LoginService CreateLoginService() => new(
        new OidcConfigurationProvider(() => OidcServer.Create(Installation)),
        new OidcLoginHandler(new OidcClientFactory(options => new IdentityModel.OidcClient.OidcClient(options)), Browser),
        Installation);

    /// <summary>
    /// The dispatcher 011 gives the launching presenters: a failed session ends in the log-out.
    /// </summary>
    public ErrorDispatcher CreateLaunchErrorDispatcher() =>
        new(new ErrorMessageConsequenceHandler(Dialogs), new LoggedOutConsequenceHandler(Dialogs, LogOut.OnLogOut));

    /// <summary>
    /// Signs the user in through the login view model (enrolled with the login presenter) and tells
    /// where the sign-in led.
    /// </summary>
    public async Task<SignedIn> SignIn(string user = LocalServer.Ann, string password = "flow")
    {
        var presenter = CreateLoginPresenter(user, password);
        var view = new LoginViewModel(presenter);
        var signedIn = new SignedIn(view);
        view.TransitionedToOrganizationSelectorView += (_, _) => signedIn.ToOrganizations = true;
        view.TransitionedToEnvironmentSelector += (_, organization) => signedIn.ToEnvironmentsOf = organization;
        view.TransitionedToHomeView += (_, _) => signedIn.ToHome = true;
        view.Enrol(view);
        await presenter.OnLogin.ExecuteAsync();
        return signedIn;
    }

    private sealed class CurrentSession(ApplicationStateContainer state) : ISessionStateReader
    {
        public IMaybe<SessionState> GetState() => state.GetSessionStateReader().Bind(reader => reader.GetState());
    }

    private sealed class CaughtLogger(List<Exception> caught) : IExceptionCaughtLogger
    {
        public void Caught(Exception exception) => caught.Add(exception);
    }
}

/// <summary>
/// The login view model of a sign-in and the view it led to.
/// </summary>
public sealed class SignedIn(LoginViewModel view)
{
    public LoginViewModel View { get; } = view;
    public bool ToOrganizations { get; set; }
    public OrganizationId? ToEnvironmentsOf { get; set; }
    public bool ToHome { get; set; }
}

/// <summary>
/// Resolves each strings contract to the presenter layer's class of it, in the current language (what
/// 011's resolver does from its map).
/// </summary>
public sealed class StringsResolver : ITranslatedStringsResolver
{
    private Translations _translations = new();
    private readonly WeakReceiver _weakReceiver = new();
    private readonly Receiver _receiver = new();

    public T Resolve<T>() where T : IStrings => IStrings.Create<T>(
        typeof(FailureMessageFactory).Assembly.GetTypes().Single(type => type.IsClass && typeof(T).IsAssignableFrom(type)), _translations);

    public void SetNewTranslation(Translations translation)
    {
        _translations = translation;
        _weakReceiver.Publish();
        _receiver.Publish();
    }

    public WeakReceiver GetWeakReceiver() => _weakReceiver;
    public Receiver GetStrongReceiver() => _receiver;
    public string GetCurrentLanguageCode() => _translations.GetCurrentLanguageCode();
}
