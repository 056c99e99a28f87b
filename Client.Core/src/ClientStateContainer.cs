/*
 * Holds the current client state in memory, persists every change through the storage and forwards
 * clearing to the session container. Each mutation builds a new immutable state inside
 * UpdateState, which runs under a one-slot semaphore so updates are applied one at a time against
 * the latest state. A new state is written to storage first and only then becomes the in-memory
 * state. After Clear, writes are skipped and TryGetState reports no state, while GetState still
 * returns the last state held.
 */
using System.Collections.Immutable;
using Client.Core.Execution;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Glossary;
using Engine.Scripting2.Runtime;
using ElbeRix.Framework.Util;

namespace Client.Core;

public class ClientStateContainer : IClientStateContainer {
    private readonly IClientStateStorage _clientStateStorage;
    private readonly ISessionStateContainer _sessionStateContainer;
    private readonly SemaphoreSlim _lockSemaphore = new(1, 1);
    private ClientState _clientState;
    private bool _isValid = true;

    private ClientStateContainer(IClientStateStorage storage, ClientState clientState, ISessionStateContainer sessionStateContainer) {
        _clientStateStorage = storage;
        _clientState = clientState;
        _sessionStateContainer = sessionStateContainer;
    }

    public static IClientStateContainer CreateNew(IClientStateStorage storage, ISessionStateContainer sessionStateContainer) => new ClientStateContainer(storage, CreateNewState(), sessionStateContainer);

    public static async Task<IClientStateContainer> FromStorage(IClientStateStorage storage, ISessionStateContainer sessionStateContainer) {
        // The app cache is not serialized, so it is rebuilt from the stored packages; when storage
        // yields nothing, an empty container is created instead.
        return (await storage.Read()).Select(state => state with {Apps = CreateAppCache(state.AppPackages)}).Match<IClientStateContainer>(state => new ClientStateContainer(storage, state, sessionStateContainer), () => CreateNew(storage, sessionStateContainer));
    }

    private static ClientState CreateNewState() {
        return new ClientState(ImmutableDictionary<ApplicationPackageId, AppPackage>.Empty, ImmutableDictionary<SystemVariableId, SystemVariable>.Empty, ImmutableDictionary<AppId, string>.Empty, ImmutableDictionary<AppId, ImmutableHashSet<PinPath>>.Empty) {Apps = ImmutableDictionary<AppId, Tuple<ApplicationPackageId, App>>.Empty};
    }

    public Task SetComponentScript(AppId appId, string script) {
        return UpdateState(() => _clientState with {ComponentScripts = _clientState.ComponentScripts.SetItem(appId, script)});
    }

    public async Task PinPath(AppId appId, PinPath path) {
        // The pinned set is read inside the lock, so concurrent pins for one app all land. Adding
        // a path that is already pinned leaves the set unchanged, so nothing is written.
        await UpdateState(() => _clientState with {PinnedPaths = _clientState.PinnedPaths.SetItem(appId, _clientState.PinnedPaths.TryGetValue(appId, out var paths) ? paths.Add(path) : [path])});
    }

    public async Task UnpinPath(AppId appId, PinPath path) {
        // If the app has no pinned set, the same state is returned and nothing is written;
        // removing the last path leaves an empty set under the app.
        await UpdateState(() => _clientState.PinnedPaths.TryGetValue(appId, out var paths) ? _clientState with {PinnedPaths = _clientState.PinnedPaths.SetItem(appId, paths.Remove(path))} : _clientState);
    }

    /// <summary>
    /// The updater runs inside the lock so it sees writes from earlier updates. Record equality
    /// compares each dictionary by reference, so a write is skipped only when the updater returns
    /// the very same instances.
    /// </summary>
    private async Task UpdateState(Func<ClientState> updater) {
        await _lockSemaphore.WaitAsync();

        try {
            var newState = updater();
            if (newState != _clientState) {
                await Write(newState);
            }
        } finally {
            _lockSemaphore.Release();
        }
    }

    public Task PutAppPackages(IEnumerable<AppPackage> appPackages) {
        return UpdateState(() => {
            // The packages replace the previous set entirely; two packages with the same Id make
            // ToImmutableDictionary throw, and nothing is written.
            var pac = appPackages.ToImmutableDictionary(x => x.Id);
            return _clientState with {AppPackages = pac, Apps = CreateAppCache(pac)};
        });
    }

    /// <summary>
    /// Flattens every app version of every package into one map from AppId to its package id and
    /// App; the same AppId in two entries makes ToImmutableDictionary throw.
    /// </summary>
    private static ImmutableDictionary<AppId, Tuple<ApplicationPackageId, App>> CreateAppCache(ImmutableDictionary<ApplicationPackageId, AppPackage> packages) {
        return packages
            .SelectMany(pair => pair.Value.AppVersions.Select(app => new KeyValuePair<AppId, Tuple<ApplicationPackageId, App>>(app.AppId, Tuple.Create(pair.Key, app))))
            .ToImmutableDictionary();
    }

    public Task PutEnvironmentVariables(IEnumerable<SystemVariable> variables) {
        // Merges into the existing variables: ones not passed are kept, and for a repeated Id the
        // later variable wins.
        return UpdateState(() => _clientState with {EnvironmentVariables = variables.Aggregate(_clientState.EnvironmentVariables, (current, variable) => current.SetItem(variable.Id, variable))});
    }

    public async Task Clear() {
        // Set before waiting for the lock, so updates that reach Write afterwards return without
        // writing; nothing here sets it back to true.
        _isValid = false;
        await _lockSemaphore.WaitAsync();
        try {
            await _clientStateStorage.Clear();
            await _sessionStateContainer.Clear();
        } finally {
            _lockSemaphore.Release();
        }
    }

    public ISessionStateContainer GetSessionStateContainer() {
        return _sessionStateContainer;
    }

    public ClientState GetState() {
        return _clientState;
    }

    public IMaybe<ClientState> TryGetState() {
        return _isValid ? new Some<ClientState>(_clientState) : new None<ClientState>();
    }

    /// <summary>
    /// If storage throws, _clientState is left unchanged because it is assigned only after the
    /// write succeeds.
    /// </summary>
    private async Task Write(ClientState newState) {
        if (!_isValid) {
            return;
        }

        await _clientStateStorage.Write(newState);
        _clientState = newState;
    }
}
