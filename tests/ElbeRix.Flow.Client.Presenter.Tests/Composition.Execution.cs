/*
 * Builds the execution stack that tests drive. CreateConnectorTasks gives a connector executor
 * whose channel fetches execution tokens and whose errors go to the connector sign-in.
 * OpenExecution wires a control factory, an ExecutionBridge, an ExecutionViewPresenter and an
 * ExecutionViewModel around the job already in memory for the start info. The factory's callbacks
 * put what controls open into GridRows, ListPresenters and the screen's Opened list.
 * ExecutionScreen then polls the view model every 10 ms for the next user step or diagnostic view,
 * which is how tests wait for the presenter's work off the view's thread.
 */
using Client.Core;
using Client.Core.Authentication;
using Client.Core.Execution;
using Client.Core.Network;
using Client.Core.Network.Endpoints;
using Client.Core.Network.Resilience;
using Client.Core.Storage;
using Client.Core.Tests;
using Client.Glossary;
using Client.ViewModels;
using Client.ViewModels.Controls;
using Client.ViewModels.Misc;
using ElbeRix.Flow.Client.Presenter.DeepLink;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ExternalApp;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.File;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Table;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Execution.Scanning;
using ElbeRix.Flow.Client.Presenter.Impl;
using ElbeRix.Flow.Client.Presenter.Impl.Execution;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls.Logic;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Impl.Login.Oidc;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Link;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.Bluetooth;
using ElbeRix.Flow.Client.Presenter.Shared.Camera;
using ElbeRix.Flow.Client.Presenter.Shared.CameraScanner;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using ElbeRix.Flow.Client.Presenter.Shared.Gps;
using ElbeRix.Flow.Client.Presenter.Shared.SoundService;
using ElbeRix.Flow.Client.Presenter.Shared.Typography;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Runtime.State;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;
using Microsoft.Extensions.Caching.Memory;

namespace ElbeRix.Flow.Client.Presenter.Tests;

public sealed partial class Composition
{
    /// <summary>
    /// Client.Core's connector task executor over a channel of the session that also takes the execution
    /// tokens of app packages, with the connectors' sign-in, as 011 gives it to the execution service.
    /// </summary>
    public IConnectorTaskExecutor CreateConnectorTasks() => new ConnectorTaskExecutorService(new RemoteChannel(new HttpMessageInvoker(new SocketsHttpHandler()),
            new InstallationAddressResolver(), new CurrentSession(ApplicationState),
            new ExecutionTokenManager(new ExecutionTokenFetcher(Channel, new CloudRequests()), new MemoryCache(new MemoryCacheOptions()), TimeProvider.System),
            OidcServer.ClientIdOfDesktop), new EnvironmentRequests(),
        new DefaultMachineStepsConnectorRetryOptions(), Fake.Of<IExecutionStorageManager>(), Fake.Of<ITreasureUploaderService>(),
        ConnectorSignIn.TokenStates, new ConnectorErrorHandlerFactory(ConnectorSignIn.Service),
        Fake.Of<IForegroundWaiter>(("WaitForForeground", new ValueTask<bool>(true))), new MemoryCache(new MemoryCacheOptions()));

    /// <summary>
    /// The execution view model over the presenter of the started execution, as 011's CreateExecutionPresenter
    /// builds it (the devices this machine lacks report none; the diagnostic panel as the settings say), once it
    /// shows its first step.
    /// </summary>
    public async Task<ExecutionScreen> OpenExecution(ExecutionStartInfo startInfo, IJobManager jobs, IBreakpointService? breakpoints = null)
    {
        // The job must already be in memory under the start info's execution id; otherwise the
        // dictionary indexer throws KeyNotFoundException.
        var job = ApplicationState.GetJobContainer().Otherwise(() => throw new InvalidOperationException("No environment is open."))
            .GetMemoryState().Jobs[startInfo.ExecutionId];
        // Stored values are read over DefaultSettings built with "en-GB". The same settings feed
        // the error feedback, the toasts and the controls.
        var settings = new SettingsFromStoreWithDefaults(Folder, StoredSettings, SettingsKeys, new DefaultSettings("en-GB"));
        var sound = Fake.Of<ISoundService>();
        var errorFeedback = new SoundAndVibrationErrorFeedbackService(sound, settings);
        var dispatcher = CreateLaunchErrorDispatcher();
        var cameraScanner = Fake.Of<ICameraScannerService>();
        // The run state always answers RunMode.Standalone.
        var runState = Fake.Of<IExecutionRunState>(("RunMode", RunMode.Standalone));
        // The list callback publishes here, and the same receiver goes to the presenter, so an
        // opened list reaches the presenter through it.
        var listOpened = new Receiver<ListSelectionInstanceId>();
        // A sub-workflow opens as another OpenExecution with no app version, over the same job
        // manager, and gets a screen of its own.
        var screen = new ExecutionScreen { OpenSubWorkflow = id => OpenExecution(new ExecutionStartInfo(id, Actually.No<AppVersionReference>()), jobs) };
        // Grid row details are stored in GridRows by row, and list presenters in ListPresenters
        // before they are published. Signatures, annotation presenters and errands are appended to
        // screen.Opened; the three remaining callbacks do nothing.
        var factory = new ControlPresenterFactory(ControlPresenterModes.LIVE, AnnotationSupports.PEN, Resolver, cameraScanner, Fake.Of<ICameraService>(),
            Fake.Of<IFileProviderService>(), Fake.Of<IFilePicker>(), Fake.Of<IFilePreviewHandler>(), Fake.Of<IFileResizer>(), Fake.Of<IFileReader>(),
            Gps, Links, Fake.Of<IExternalHandlingService>(), settings,
            (_, _, _) => { }, (_, row, detail) => GridRows[row] = detail, (id, list) => { ListPresenters[id] = list; listOpened.Publish(id); }, (_, signature) => screen.Opened.Add(signature),
            (_, querist, mutator, listener) => screen.Opened.Add(new AnnotationPresenter(new AnnotationCameraBridge(querist, mutator),
                new AnnotationCameraBridge(querist, mutator), listener.ToSome(), Ui, Actions)),
            (_, _, _, _) => { }, _ => { }, (_, errands) => screen.Opened.Add(errands),
            errorFeedback, dispatcher, Dialogs, Ui, Actions);
        // Exceptions the bridge catches are logged into Caught, and cleared start infos are
        // appended to screen.Cleared.
        var bridge = new ExecutionBridge(job, factory, Fake.Of<IGridViewModeProvider>(), new ExceptionCatcher(new CaughtLogger(Caught)), screen.Cleared.Add,
            startInfo, new BleIntention(Ui), errorFeedback, new TriggerContainer<UserStepRestingStateId>(), Fake.Of<IExecutionStarterState>(),
            ApplicationState.GetClientContainer().Otherwise(() => throw new InvalidOperationException("No environment is open.")),
            Fake.Of<IAutoFocusControlHandler>(), Fake.Of<IScannerIntention>(), runState, TimeProvider.System, Fake.Of<ILinkProvider>(), jobs, Ui, Actions);
        // Among the receivers, only listOpened is also referenced by the factory; each of the
        // others is created inline and used nowhere else in this method.
        var presenter = new ExecutionViewPresenter(bridge, bridge, dispatcher,
            new DiagnosticPanelFactory(job, Resolver, ClientState, ClientState, StoredSettings, SettingsKeys, Ui, Actions).ToSome(), Ui, Resolver,
            new Receiver<GridInstanceId>(), new Receiver<GridInstanceId, GridRowId>(), listOpened, new Receiver<SignatureInstanceId>(),
            new Receiver<CameraInstanceId>(), new Receiver<Guid, FileExtensionType>(), new Receiver<ExecutionId>(), new Receiver<Guid>(), new PinnedStepMemory(),
            new ToastFeedbackService(sound, settings), errorFeedback, Fake.Of<IExternalHandlingService>(), Fake.Of<IDeepLinkService>(), settings,
            Fake.Of<IBluetoothConnectionService>(), Fake.Of<IRequestReloadState>(), Dialogs, ControlPresenterModes.LIVE, runState,
            Actually.No<IDiagnosticConnectionHandler>(), breakpoints ?? Fake.Of<IBreakpointService>(), Fake.Of<IScannerIntention>(), cameraScanner,
            Actually.No<IPortalNavigationHandler>(), Fake.Of<IWedgeScannerListener>(), Actions, new BackgroundTaskRunner());
        var screenWidth = new ScreenWidthProvider();
        screen.View = new ExecutionViewModel(presenter, new CharacterMeasurers(), screenWidth, ScannerWedgeListenerMode.None, new GridCalculatedSizeState(),
            Resolver.Resolve<IExecutionStrings>(), Resolver.Resolve<IDiagnosticPanelStrings>(), Resolver.Resolve<IUserStepStrings>(), Fake.Of<IColumnSizeLookup>());
        // Returns once either a user step or a diagnostic view is present; if neither appears
        // within Until's limit, TimeoutException is thrown.
        await screen.Until(() => screen.View.UserStepViewModel.IsSome() || screen.View.DiagnosticViewModel.IsSome());
        return screen;
    }
}

/// <summary>
/// The execution view model and what it shows, waited for as the presenter's actions run off the view's thread.
/// </summary>
public sealed class ExecutionScreen
{
    /// <summary>
    /// OpenExecution sets this before its first wait, so members that read View fail with a null
    /// reference before then.
    /// </summary>
    public ExecutionViewModel View { get; set; } = null!;
    public List<ExecutionStartInfo> Cleared { get; } = [];
    public Func<Task<ExecutionScreen>> Reopen { get; set; } = null!;

    /// <summary>
    /// The presenters of the views the controls opened (full-screen signature, annotation, errand list), last opened last.
    /// </summary>
    public List<object> Opened { get; } = [];

    public Func<ExecutionId, Task<ExecutionScreen>> OpenSubWorkflow { get; set; } = null!;
    /// <summary>
    /// Set by the handler Pause adds and never reset.
    /// </summary>
    public bool WentHome { get; private set; }

    /// <summary>
    /// Throws while no user step is shown, for example while only a diagnostic event is.
    /// </summary>
    public UserStepViewModel Step => View.UserStepViewModel.Otherwise(() => throw new InvalidOperationException("No user step is shown."));
    /// <summary>
    /// Controls of all rows, flattened in row order and then in control order within each row.
    /// </summary>
    public IReadOnlyList<ControlViewModel> Controls => [.. Step.Rows.SelectMany(row => row.Controls)];
    public DiagnosticEvent? Event => View.DiagnosticViewModel.Select(state => state.Event).Otherwise(() => null);
    /// <summary>
    /// index counts only controls of type T: Control&lt;StaticTextViewModel&gt;(1) is the second
    /// static text, whatever lies between.
    /// </summary>
    public T Control<T>(int index = 0) where T : ControlViewModel => Controls.OfType<T>().ElementAt(index);
    /// <summary>
    /// Headers and static texts give their text, with an absent static text giving "". Any other
    /// control gives its type name, such as "UserStepButtonViewModel".
    /// </summary>
    public IReadOnlyList<string> Texts => [.. Controls.Select(control => control switch
    {
        HeaderViewModel header => header.StyledText.Text,
        StaticTextViewModel text => text.StyledText?.Text ?? "",
        _ => control.GetType().Name,
    })];

    /// <summary>
    /// Presses the step's button and waits for the next thing the screen shows.
    /// </summary>
    public Task Next() => Moving(() => Control<UserStepButtonViewModel>().Click());

    public Task Back() => Moving(View.GoBack);

    public async Task Moving(Action act)
    {
        // Captures the current view models by reference. The wait then ends when either reference
        // changes, even to a new model with the same content; an act that changes neither ends in
        // TimeoutException.
        var (step, diagnostic) = (View.UserStepViewModel.Otherwise(() => null), View.DiagnosticViewModel.Otherwise(() => null));
        act();
        await Until(() => View.UserStepViewModel.Otherwise(() => null) != step || View.DiagnosticViewModel.Otherwise(() => null) != diagnostic);
    }

    public async Task Pause()
    {
        // A handler is added on each call, and WentHome stays true once set, so any later Pause
        // returns without waiting for a transition.
        View.TransitionedToHomeView += (_, _) => WentHome = true;
        View.Pause();
        await Until(() => WentHome);
    }

    public async Task Until(Func<bool> condition)
    {
        // The condition is checked before each delay, so one that already holds returns at once.
        // waited counts delays rather than measured time.
        for (var waited = 0; !condition(); waited += 10)
        {
            // This throws on the 3,002nd check, when waited has reached 30,010 after 3,001 delays
            // of 10 ms.
            if (waited > 30_000)
                throw new TimeoutException("The screen did not get there.");
            await Task.Delay(10);
        }
    }
}
