/*
 * Hands out queued-group storages per execution, each a subsector named by the execution id's
 * short GUID under the current user's "queued" sector. Handles are cached and reused. Before
 * reads, the cache is dropped when the environment key changes, so a handle is never served across
 * environments. Listing all groups scans the queued sector once per environment, then serves the
 * cache.
 */
using Client.Core.Storage;
using Client.Glossary;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Client.Core;

public class QueuedExecutionStorageProvider : IQueuedExecutionStorageProvider {
	public QueuedExecutionStorageProvider(IPersistentStorage rootStorage, IEnvironmentKeyProvider environmentKeyProvider) {
		_rootRootStorage = rootStorage;
		_environmentKeyProvider = environmentKeyProvider;
	}

	private readonly ConcurrentDictionary<ExecutionId, QueuedExecutionGroupStorage> _groupStateStorageByExecutionIdHandles = new();
	private readonly IPersistentStorage _rootRootStorage;
	private UniqueEnvironmentKey? _lastUsedEnvironmentKey = null;
	private readonly IEnvironmentKeyProvider _environmentKeyProvider;
	/// <summary>
	/// True only after a full scan for the current environment; reset whenever the cache is
	/// cleared.
	/// </summary>
	private bool _hasHandleOnAllGroups = false;

	public IQueuedExecutionGroupStorage GetGroupStorage(ExecutionId executionId) {
		ClearHandlesIfEnvironmentHasChanged();
		return _groupStateStorageByExecutionIdHandles.GetOrAdd(executionId, (x) => new QueuedExecutionGroupStorage(GetQueuedStorage().Subsector(CreateGroupSectorKey(x))));
	}

	public async ValueTask<IReadOnlyDictionary<ExecutionId, QueuedExecutionGroupStorage>> GetAllExecutionIdsToGroupStorages() {
		ClearHandlesIfEnvironmentHasChanged();
		if (!_hasHandleOnAllGroups) {
			await AcquireHandlesToAllGroups();
		}
		// Returns the live cache itself, so handles added or removed later remain visible through
		// this result.
		return _groupStateStorageByExecutionIdHandles;
	}

	private void ClearHandlesIfEnvironmentHasChanged() {
		var environment = _environmentKeyProvider.GetCurrentEnvironmentKey();
		// The first call always clears, because the last key starts as null.
		if (_lastUsedEnvironmentKey != environment) {
			_groupStateStorageByExecutionIdHandles.Clear();
			_hasHandleOnAllGroups = false;
			_lastUsedEnvironmentKey = environment;
		}
	}

	private async Task AcquireHandlesToAllGroups() {
		// Stored sector names are converted back to execution ids; GetOrAdd keeps any handle
		// already cached.
		foreach (var executionId in (await GetQueuedStorage().GetSubsectorsIds()).Select(CreateExecutionIdFromGroupSectorKey)) {
			_groupStateStorageByExecutionIdHandles.GetOrAdd(executionId, (x) => new QueuedExecutionGroupStorage(GetQueuedStorage().Subsector(CreateGroupSectorKey(x))));
		}
		_hasHandleOnAllGroups = true;
	}

	public async Task ClearAllGroups() {
		_groupStateStorageByExecutionIdHandles.Clear();
		// Deletes the same "queued" sector that GetQueuedStorage resolves, for the current user
		// only.
		await GetUserStorage().DeleteSubsector("queued");
		_hasHandleOnAllGroups = false;
	}

	public async Task ClearGroupSector(ExecutionId executionId) {
		_groupStateStorageByExecutionIdHandles.Remove(executionId, out _);
		await GetQueuedStorage().DeleteSubsector(CreateGroupSectorKey(executionId));
	}

	private static string CreateGroupSectorKey(ExecutionId id) => id.Value.ToShortGuid();
	private static ExecutionId CreateExecutionIdFromGroupSectorKey(string id) => new(id.ParseShortGuid());

	private IPersistentStorage GetUserStorage(UniqueEnvironmentKey? key = null) {
		var environment = key ?? _environmentKeyProvider.GetCurrentEnvironmentKey();
		// The path nests installation, organization, environment and user, so each user in each
		// environment has separate storage.
		return _rootRootStorage.Subsector(environment.Installation.ToString())
			.Subsector(environment.Organization.Value.ToShortGuid())
			.Subsector(environment.Environment.Value.ToShortGuid())
			.Subsector(environment.User.ToShortGuid());
	}

	private IPersistentStorage GetQueuedStorage() => GetUserStorage().Subsector("queued");
}
