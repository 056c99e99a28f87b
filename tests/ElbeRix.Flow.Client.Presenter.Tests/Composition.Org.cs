/*
 * Supplies the organisation, environment and profile presenters over one lazily built trio: the
 * logo storage, the logo download manager and the queued-execution storage, all rooted in the
 * composition folder. Each presenter gets its own bridge, token provider and sync helper, but all
 * of them read the same Org tuple. Logos and queued work written through one presenter are
 * therefore visible to the others and to QueueWork. QueueWork writes a queued group and its entry
 * straight into that storage, so a test can set up pending offline work before it creates a
 * presenter.
 */
using System.Collections.Immutable;
using Client.Core;
using Client.Core.Network.Endpoints;
using Client.Core.Storage;
using Client.Core.Tests;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Impl.Branding;
using ElbeRix.Flow.Client.Presenter.Impl.Languages;
using ElbeRix.Flow.Client.Presenter.Impl.Login;
using ElbeRix.Flow.Client.Presenter.Impl.MyData;
using ElbeRix.Flow.Client.Presenter.Impl.Org;
using ElbeRix.Flow.Client.Presenter.Impl.Profile;
using ElbeRix.Flow.Client.Presenter.Link;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Tests;

/// <summary>
/// The organisation, environment and profile presenters as 011 builds them, with the logo storage and
/// the queued executions kept in the composition's folder.
/// </summary>
public sealed partial class Composition
{
    /// <summary>
    /// Stays null until Org is first read; keeping the three parts in one nullable tuple lets ??=
    /// build them together, once per composition.
    /// </summary>
    private (LogoStorage Storage, LoadManager<OrganizationId> Downloads, QueuedExecutionStorageProvider Queued)? _org;

    private (LogoStorage Storage, LoadManager<OrganizationId> Downloads, QueuedExecutionStorageProvider Queued) Org => _org ??= (
        new LogoStorage(IOFilePersistentStorage.Create(Path.Combine(Folder, "logos"))),
        new LoadManager<OrganizationId>(_ => TimeSpan.FromHours(1), TimeProvider.System),
        new QueuedExecutionStorageProvider(IOFilePersistentStorage.Create(Path.Combine(Folder, "queued")),
            new EnvironmentKeyProvider(() => ApplicationState.GetSessionStateReader())));

    public ILogoStorage LogoStorage => Org.Storage;

    /// <summary>
    /// A new provider and service are built on every read of this property, so no state they hold
    /// is shared between presenters.
    /// </summary>
    private CustomerEnvironmentsProvider CustomerEnvironments => new(new CustomerEnvironmentService(Channel, new CloudRequests()));

    private SyncWorkItemHelper CreateSyncWorkItemHelper() => new(
        new QueuedExecutionService(Fake.Of<IQueuedExecutionScheduler>(("CurrentlyOngoingRunner", Actually.No<IQueuedExecutionRunner>())),
            new QueuedExecutionStorageManager(Org.Queued, TimeProvider.System)),
        ApplicationState);

    public OrganizationViewPresenter CreateOrganizationViewPresenter()
    {
        // One token provider is given to both the bridge and the logo downloader, so both read the
        // same token state.
        var tokens = new TokenStateProvider(ApplicationState, CreateLoginService(), TimeProvider.System);
        var bridge = new OrganizationViewBridge(CustomerEnvironments, LoginStateMemory, Switcher, new LogoReader(Org.Storage, Org.Downloads),
            tokens, CreateSyncWorkItemHelper());
        return new OrganizationViewPresenter(bridge, bridge,
            new LogoManager(Org.Downloads, new LogoDownloader(new LogoDownloadService(Channel, new CloudRequests()), Org.Storage, tokens), new GlobalCancellationState()),
            LogOut, Resolver, Fake.Of<IApplicationLinkService>(), Dialogs, new LanguageService(Resolver, SettingsStore), Ui, Actions);
    }

    public EnvironmentViewPresenter CreateEnvironmentPresenter(OrganizationId organization)
    {
        // Unlike the organisation presenter, this bridge takes a token provider of its own, and
        // nothing else shares it.
        var bridge = new EnvironmentViewBridge(organization, CustomerEnvironments, LoginStateMemory, Switcher, new TokenStateProvider(ApplicationState, CreateLoginService(), TimeProvider.System),
            CreateSyncWorkItemHelper());
        return new EnvironmentViewPresenter(bridge, bridge, LogOut, Resolver, Fake.Of<IApplicationLinkService>(), Dialogs, Ui, Actions);
    }

    public ProfileViewPresenter CreateProfilePresenter() =>
        new(new ProfileViewBridge(ApplicationState, CustomerEnvironments, CreateSyncWorkItemHelper()), LogOut, Ui, Resolver, CustomerEnvironments, Actions, Dialogs);

    /// <summary>
    /// Queues work of the open environment with the given status, as a finished offline run does.
    /// </summary>
    public async Task QueueWork(QueuedExecutionEntityStatus status)
    {
        var group = Org.Queued.GetGroupStorage(new ExecutionId(Guid.Empty));
        // The group state is written first, with an empty entry list and empty dictionaries, and
        // the entry is added to that group afterwards.
        await group.AddOrUpdateGroupState(new QueuedExecutionGroupEntity(new AppId(Guid.Empty), new AppVersion(Guid.Empty), "Order",
            ImmutableDictionary<AppId, AppVersion>.Empty, ImmutableDictionary<string, PreloadResourceId>.Empty, ImmutableList<QueuedExecutionEntity>.Empty));
        // Only the status differs from one call to the next; the entry is stamped with the current
        // UTC time and leaves its optional fields null or empty.
        await group.AddOrUpdateQueuedExecution(new QueuedExecutionEntity(new QueuedExecutionId(Guid.Empty), "Order", new StepId(Guid.Empty),
            DateTimeOffset.UtcNow, null, status, null, [], null, null));
    }
}
