/*
 * Stores a ClientState as JSON in one persistent entry, using a separate reader and writer, and
 * maps between the domain records and their DAO counterparts in both directions. Read checks that
 * the entry exists, deserializes a ClientStateDao and converts it back; an absent entry or a JSON
 * null both yield an empty maybe. Write converts to a DAO and serializes it into the stream that
 * the writer supplies. When reading, null collections and a missing content key get defaults, so
 * entries lacking those fields still load.
 */
using System.Collections.Immutable;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;
using System.Linq.Expressions;

namespace Client.Core;

public class ClientStateStorage : IClientStateStorage
{
    private readonly IPersistentStorageEntryReader _reader;
    private readonly IPersistentStorageEntryWriter _writer;

    public ClientStateStorage(IPersistentStorageEntryReader reader, IPersistentStorageEntryWriter writer)
    {
        _reader = reader;
        _writer = writer;
    }

    public async Task<IMaybe<ClientState>> Read()
    {
        // Checking first means an absent entry never opens a stream and is reported as No rather
        // than as a failure.
        if (!await _reader.Exists())
        {
            return Actually.No<ClientState>();
        }

        var stream = await _reader.Read();
        // The stream is disposed even if deserialization throws.
        await using (stream)
        {
            // The generated context metadata drives deserialization; a top-level JSON null gives a
            // null dao, which is returned as No.
            var dao = await JsonSerializer.DeserializeAsync(
                stream,
                ClientStateDaoJsonContext.Default.ClientStateDao);
            return dao == null ? Actually.No<ClientState>() : Actually.Yes(ToClientState(dao));
        }
    }

    public async Task Write(ClientState state)
    {
        // The writer controls the stream's lifetime; the callback only fills it.
        await _writer.Write(async stream =>
        {
            await JsonSerializer.SerializeAsync(
                stream,
                ToDao(state),
                ClientStateDaoJsonContext.Default.ClientStateDao);
        });
    }

    public async Task Clear()
    {
        // Clearing an entry that does not exist does nothing, so calling Clear twice has no
        // effect.
        if (await _reader.Exists())
        {
            await _writer.Clear();
        }
    }

    /// <summary>
    /// Every null collection in the DAO is replaced by the matching empty immutable collection, so
    /// a ClientState that has been read never holds a null collection.
    /// </summary>
    private static ClientState ToClientState(ClientStateDao dao)
    {
        return new ClientState(
            AppPackages: dao.AppPackages?.ToImmutableDictionary(
                kvp => kvp.Key,
                kvp => ToAppPackage(kvp.Value))
            ?? ImmutableDictionary<Glossary.ApplicationPackageId, AppPackage>.Empty,

            EnvironmentVariables: dao.EnvironmentVariables
            ?? ImmutableDictionary<Glossary.SystemVariableId, Storage.SystemVariable>.Empty,

            ComponentScripts: dao.ComponentScripts
            ?? ImmutableDictionary<Glossary.AppId, string>.Empty,

            PinnedPaths: dao.PinnedPaths
            ?? ImmutableDictionary<Glossary.AppId, ImmutableHashSet<Execution.PinPath>>.Empty);
    }


    private static AppPackage ToAppPackage(AppPackageDao dao)
    {
        return new AppPackage(
            Id: dao.Id,
            Title: dao.Title,
            Icon: dao.Icon,
            Color: dao.Color,
            AppVersions: dao.AppVersions?.Select(ToApp).ToImmutableList()
                         ?? ImmutableList<App>.Empty);
    }


    /// <summary>
    /// A null ContentKey is rebuilt from the VersionId, pairing its short-guid form with the
    /// VersionId itself. A null ComponentVersions becomes empty.
    /// </summary>
    private static App ToApp(AppDao dao)
    {
        return new App(
            AppId: dao.AppId,
            VersionId: dao.VersionId,
            ContentKey: dao.ContentKey ?? new Glossary.AppContentKey(dao.VersionId.Value.ToShortGuid(),dao.VersionId),
            IsInbox: dao.IsInbox,
            HasErrors: dao.HasErrors,
            VersionNumber: dao.VersionNumber,
            ShowInClients: dao.ShowInClients,
            Title: dao.Title,
            Description: dao.Description,
            Icon: dao.Icon,
            Color: dao.Color,
            HasPreload: dao.HasPreload,
            ComponentVersions: dao.ComponentVersions ?? ImmutableDictionary<Glossary.AppId, Glossary.AppVersion>.Empty,
            Architecture: dao.Architecture);
    }

    /// <summary>
    /// Only the packages and their versions are converted. The other three dictionaries are passed
    /// through unchanged.
    /// </summary>
    private static ClientStateDao ToDao(ClientState state)
    {
        return new ClientStateDao(
            AppPackages: state.AppPackages.ToImmutableDictionary(
                kvp => kvp.Key,
                kvp => ToAppPackageDao(kvp.Value)),
            EnvironmentVariables: state.EnvironmentVariables,
            ComponentScripts: state.ComponentScripts,
            PinnedPaths: state.PinnedPaths);
    }

    private static AppPackageDao ToAppPackageDao(AppPackage package)
    {
        return new AppPackageDao(
            Id: package.Id,
            Title: package.Title,
            Icon: package.Icon,
            Color: package.Color,
            AppVersions: package.AppVersions.Select(ToAppDao).ToImmutableList());
    }

    /// <summary>
    /// ContentKey is always written, so a key that was derived on read is stored explicitly by the
    /// next write.
    /// </summary>
    private static AppDao ToAppDao(App app)
    {
        return new AppDao(
            AppId: app.AppId,
            VersionId: app.VersionId,
            ContentKey: app.ContentKey,
            IsInbox: app.IsInbox,
            HasErrors: app.HasErrors,
            VersionNumber: app.VersionNumber,
            ShowInClients: app.ShowInClients,
            Title: app.Title,
            Description: app.Description,
            Icon: app.Icon,
            Color: app.Color,
            HasPreload: app.HasPreload,
            ComponentVersions: app.ComponentVersions,
            Architecture: app.Architecture);
    }
}
