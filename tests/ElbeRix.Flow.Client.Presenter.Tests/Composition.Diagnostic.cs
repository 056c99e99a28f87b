/*
 * Assembles the script presenter, the designer-connection presenter and the diagnostic panel over
 * the Composition's shared application state, channel and resolver, building new objects on each
 * call. ClientState and FindJob read the open environment's containers and throw instead of
 * returning empty, so every member that relies on them needs an environment opened first.
 */
using Client.Core;
using Client.Core.Diagnostic;
using Client.Core.Execution;
using Client.Core.Network.Endpoints;
using Client.Core.Storage;
using Client.Core.Tests;
using Client.Core.Applications;
using Client.Glossary;
using Client.ViewModels;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Impl.Launch;
using ElbeRix.Flow.Client.Presenter.Impl.Links;
using ElbeRix.Flow.Client.Presenter.Impl.Script;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Engine.Json;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Tests;

public sealed partial class Composition
{
    /// <summary>
    /// Fails with "No environment is open." before an environment is chosen, rather than returning
    /// an empty result.
    /// </summary>
    private IClientStateContainer ClientState => ApplicationState.GetClientContainer().Otherwise(() => throw new InvalidOperationException("No environment is open."));

    /// <summary>
    /// The script dialog's view model over the presenter as 011's CreateScriptPresenter builds it for the start.
    /// </summary>
    public (ScriptViewModel View, ScriptPresenter Presenter) CreateScriptView(DiagnosticStartInfo start, ApplicationLauncher launcher)
    {
        // The download service and the app supplier each get their own LibraryItemStorage, but
        // over the same storage folder and session-based key provider, so both work on the same
        // files.
        var storage = IOFilePersistentStorage.Create(Path.Combine(Folder, "storage"));
        var downloads = new LibraryItemDownloadService(new LibraryItemStorage(storage, new EnvironmentKeyProvider(ApplicationState.GetSessionStateReader)),
            Channel, new CloudRequests(), new AsyncResourceManager<LibraryDownloadCompositeKey>());
        var appSupplier = new AppSupplier(new LibraryItemStorage(storage, new EnvironmentKeyProvider(ApplicationState.GetSessionStateReader)),
            new SequentialAppStreamReader(new JsonPackingKit()), new NavAppWorkflowStreamReader(), downloads, new GlobalCancellationState());
        var bridge = new ScriptBridge(start.AppId, start.AppVersion.ToContentKey(), start.PackageId, start.ComponentVersion, appSupplier,
            ApplicationState, new ScriptCache(ClientState, ClientState), launcher);
        var presenter = new ScriptPresenter(bridge, bridge, Ui, Actually.No<IDiagnosticConnectionHandler>(),
            Fake.Of<IExecutionStarterState>(), Fake.Of<IExecutionRunState>(), Actions);
        var view = new ScriptViewModel(presenter, Resolver.Resolve<IDialogStrings>());
        // This view is enrolled before it is returned, whereas CreateDiagnosticConnectionView
        // leaves enrolling to the caller.
        view.Enrol(view);
        return (view, presenter);
    }

    /// <summary>
    /// The designer's connection over the presenter as 011's CreateDiagnosticConnectionPresenter builds it, the
    /// client opened with the link (without a designer connected). Not yet enrolled: enrolling starts it.
    /// </summary>
    public (DiagnosticConnectionViewModel View, DiagnosticConnectionPresenter Presenter) CreateDiagnosticConnectionView(Uri link, ApplicationLauncher launcher, IBreakpointService breakpoints)
    {
        var links = new LinkStore();
        // The store gets a link only when LinkFactory.Create yields one; otherwise it stays empty.
        new LinkFactory().Create(link).IfSome(links.SetLink);
        var bridge = new DiagnosticConnectionBridge(ApplicationState.GetSessionStateReader().Otherwise(() => throw new InvalidOperationException("No session.")),
            ApplicationState, Fake.Of<Env.ICustomerEnvironmentsProvider>(), new ReloadService(Channel, new CloudRequests(), Resolver.GetCurrentLanguageCode), Resolver,
            new DiagnosticSessionDataFetcher(Channel, new CloudRequests(), new GlobalCancellationState()), links);
        var presenter = new DiagnosticConnectionPresenter(Actually.No<IDiagnosticConnectionHandler>(), launcher, bridge,
            Fake.Of<IExecutionStarterState>(), Resolver, Dialogs, Ui, breakpoints, StoredSettings, SettingsKeys, Actions);
        return (new DiagnosticConnectionViewModel(presenter), presenter);
    }

    /// <summary>
    /// The diagnostic panel of the job as 011's CreateExecutionViewPresenter makes its factory.
    /// </summary>
    public IMaybe<DiagnosticPanelViewPresenter> CreateDiagnosticPanel(Job job) =>
        new DiagnosticPanelFactory(job, Resolver, ClientState, ClientState, StoredSettings, SettingsKeys, Ui, Actions).Create();

    /// <summary>
    /// The job of the execution, held in memory.
    /// </summary>
    public Job FindJob(ExecutionId executionId) => ApplicationState.GetJobContainer()
        .Bind(jobs => jobs.GetMemoryState().Jobs.TryGetValue(executionId, out var job) ? job.ToSome() : Actually.No<Job>())
        .Otherwise(() => throw new InvalidOperationException("No such job."));
}
