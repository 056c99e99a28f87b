using System.Collections.Immutable;
using System.Text.Json.Serialization;
using Client.Core.Execution;
using Client.Core.Storage;
using Client.Glossary;
using Engine.Scripting2.Runtime;

namespace Client.Core;

/// <summary>
/// Apps is excluded from serialization, so every state read from storage must have it rebuilt from
/// AppPackages.
/// </summary>
public record ClientState(
    ImmutableDictionary<ApplicationPackageId, AppPackage> AppPackages,
    ImmutableDictionary<SystemVariableId, SystemVariable> EnvironmentVariables,
    ImmutableDictionary<AppId, string> ComponentScripts,
    ImmutableDictionary<AppId, ImmutableHashSet<PinPath>> PinnedPaths
) {
    /// <summary>
    /// Caches Apps by their AppId for fast lookup.
    /// This is a copy of all Apps from the AppPackages for faster access.
    /// </summary>
    [JsonIgnore]
    public ImmutableDictionary<AppId, Tuple<ApplicationPackageId, App>> Apps { get; init; } =
        ImmutableDictionary<AppId, Tuple<ApplicationPackageId, App>>.Empty;
}
