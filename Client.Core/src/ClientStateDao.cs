using System.Collections.Immutable;
using Client.Core.Execution;
using Client.Core.Storage;
using Client.Glossary;

namespace Client.Core;

/// <summary>
/// Serialization DAO for the client state. Uses <see cref="ImmutableDictionary{TKey, TValue}"/> and
/// <see cref="ImmutableHashSet{T}"/> directly: these serialize as regular JSON objects/arrays,
/// eliminating all FST flags and KeyValuePair wrappers.
/// Lives in Client.Core so it can reference the in-memory domain types (SystemVariable, PinPath, etc.)
/// without pulling API reference assemblies.
/// </summary>
internal record ClientStateDao(
	ImmutableDictionary<ApplicationPackageId, AppPackageDao> AppPackages,
	ImmutableDictionary<SystemVariableId, SystemVariable> EnvironmentVariables,
	ImmutableDictionary<AppId, string> ComponentScripts,
	/// <summary>Pinned JSON paths per app. Stored per-app so pins survive across app switches/restarts.</summary>
	ImmutableDictionary<AppId, ImmutableHashSet<PinPath>> PinnedPaths);

/// <summary>
/// Wire DAO for an app package. Uses <see cref="ImmutableList{T}"/> for versions instead of FstImmutableList,
/// so the serialized form is a plain JSON array.
/// </summary>
internal record AppPackageDao(
	ApplicationPackageId Id,
	string Title,
	string Icon,
	string Color,
	ImmutableList<AppDao> AppVersions);

/// <summary>
/// Wire DAO for an app version. Serializes as a plain JSON object.
/// </summary>
internal record AppDao(
	AppId AppId,
	AppVersion VersionId,
	AppContentKey? ContentKey,
	bool IsInbox,
	bool HasErrors,
	string VersionNumber,
	bool ShowInClients,
	string Title,
	string Description,
	string Icon,
	string Color,
	bool HasPreload,
	IReadOnlyDictionary<AppId, AppVersion> ComponentVersions,
	AppArchitectureType Architecture);
