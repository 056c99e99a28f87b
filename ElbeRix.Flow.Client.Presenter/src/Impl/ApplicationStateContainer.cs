using Client.Core;
using Client.Core.Authentication;
using Client.Core.Execution;
using Client.Core.Login;
using Client.Core.Session;
using Client.Core.Telemetry;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Services;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl;

/// <summary>
/// The state of the signed-in user. The session (tokens and environment) is written through the
/// session storage the container is made with, so a restart finds it again; the client state (apps,
/// variables) and the jobs of the chosen environment are kept in entries of the user's storage in that
/// environment, so a restart finds its apps and a paused app again; both exist only once an environment is
/// chosen. The session telemetry starts with each session opened in an environment and ends with the session.
/// </summary>
public sealed class ApplicationStateContainer : IApplicationStateReader
{
    private readonly ISessionStateStorage _sessionStateStorage;
    private readonly ISessionTelemetryHandler _sessionTelemetryHandler;
    private readonly IPersistentStorage _rootStorage;
    private IMaybe<SessionAccess> _session = Actually.No<SessionAccess>();
    private IMaybe<(IClientStateContainer Client, IJobStateContainer Jobs)> _environment =
        Actually.No<(IClientStateContainer, IJobStateContainer)>();

    private ApplicationStateContainer(ISessionStateStorage sessionStateStorage, ISessionTelemetryHandler sessionTelemetryHandler, IPersistentStorage rootStorage) =>
        (_sessionStateStorage, _sessionTelemetryHandler, _rootStorage) = (sessionStateStorage, sessionTelemetryHandler, rootStorage);

    /// <summary>
    /// A session found in the storage is resumed in its environment.
    /// </summary>
    public static async Task<ApplicationStateContainer> Create(ISessionStateStorage sessionStateStorage, ISessionTelemetryHandler sessionTelemetryHandler,
        IPersistentStorage rootStorage)
    {
        var container = new ApplicationStateContainer(sessionStateStorage, sessionTelemetryHandler, rootStorage);
        if ((await SessionStateContainer.FromStorage(sessionStateStorage)).TryGetValue(out var session))
            await container.Open(session, true);
        return container;
    }

    public IMaybe<ISessionStateReader> GetSessionStateReader() => _session;

    public IMaybe<ISessionStateWriter> GetSessionStateWriter() => _session;

    public IMaybe<IClientStateContainer> GetClientContainer() => _environment.Select(environment => environment.Client);

    public IMaybe<IJobStateContainer> GetJobContainer() => _environment.Select(environment => environment.Jobs);

    public T MatchClientState<T>(Func<T> none, Func<IClientStateContainer, T> some) => GetClientContainer().Match(some, none);

    /// <summary>
    /// Stores the session and opens it; the client state and jobs come only with an environment
    /// that the user chose.
    /// </summary>
    internal async Task Begin(SessionState sessionState, bool environmentChosen) =>
        await Open(await SessionStateContainer.CreateNew(_sessionStateStorage, sessionState), environmentChosen);

    /// <summary>
    /// Drops the state and clears the session storage.
    /// </summary>
    internal async Task End()
    {
        var session = _session;
        _environment = Actually.No<(IClientStateContainer, IJobStateContainer)>();
        _session = Actually.No<SessionAccess>();
        _sessionTelemetryHandler.OnSessionEnded();
        if (session.TryGetValue(out var access))
            await access.Clear();
        else
            await _sessionStateStorage.Clear();
    }

    private async Task Open(ISessionStateContainer session, bool environmentChosen)
    {
        // The jobs and the client state are read before the session is set: no one meets the new session with those of the one before.
        var access = new SessionAccess(session);
        var environment = environmentChosen
            ? (await Read(access, session)).ToSome()
            : Actually.No<(IClientStateContainer, IJobStateContainer)>();
        _session = access.ToSome();
        _environment = environment;
        if (environmentChosen)
            session.GetState().IfSome(_sessionTelemetryHandler.OnSessionStarted);
    }

    /// <summary>
    /// The client state and the jobs of the session's user in its environment, each in its sector's entry named by their
    /// key (as the library items').
    /// </summary>
    private async Task<(IClientStateContainer, IJobStateContainer)> Read(ISessionStateReader access, ISessionStateContainer session)
    {
        var key = new EnvironmentKeyProvider(access.ToSome).GetCurrentEnvironmentKey().ToShortString();
        var client = new StorageEntry(_rootStorage.Subsector("client"), key);
        var jobs = new StorageEntry(_rootStorage.Subsector("jobs"), key);
        return (await ClientStateContainer.FromStorage(new ClientStateStorage(client, client), session),
            await JobStateContainer.FromStorage(new JobStateStorage(jobs, jobs)));
    }

    /// <summary>
    /// The session container seen as Client.Core's reader and writer of the session.
    /// </summary>
    private sealed class SessionAccess(ISessionStateContainer session) : ISessionStateReader, ISessionStateWriter
    {
        public IMaybe<SessionState> GetState() => session.GetState();
        public Task PutTokenState(TokenState tokenState) => session.PutTokenState(tokenState);
        public Task PutAuthenticationTokenState(AuthenticationConfigurationId configurationId, AuthenticationTokenState state) =>
            session.PutAuthenticationTokenState(configurationId, state);
        public Task RemoveAuthenticationTokenState(AuthenticationConfigurationId configurationId) =>
            session.RemoveAuthenticationTokenState(configurationId);
        public Task PutEdgeUrl(EdgeUrl? edgeUrl) => session.PutEdgeUrl(edgeUrl);
        public Task Clear() => session.Clear();
    }

    /// <summary>
    /// One entry of a storage sector, read and written by its key.
    /// </summary>
    private sealed class StorageEntry(IPersistentStorage storage, string key) : IPersistentStorageEntryReader, IPersistentStorageEntryWriter
    {
        public ValueTask<bool> Exists() => storage.ContainsEntry(key);
        public ValueTask<Stream> Read() => storage.ReadEntry(key);
        public ValueTask Write(Func<Stream, ValueTask> write) => storage.WriteEntry(key, write);
        public ValueTask Clear() => storage.DeleteEntry(key);
    }
}
