using Client.Core.Context.SerializationHelper;
using Client.Core.Contract;
using Client.Core.Session;
using Client.Core.Storage.Entities.RemoteCachedEntities;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Client.Core.Storage;

/// <summary>
/// I assume the remote does save a more caching friendly state when there's a lot of
/// redundant data. The client core should then cache these values locally to access them. 
/// Whenever the timestamp changes, we re-check the remote cached state for changes 
/// and persist it in the local database.
/// </summary>
public record RemoteCachedState
{
    /// <summary>
    /// Each cached block is wrapped in its own container, so each part can be refreshed separately.
    /// </summary>
    public CachedStateContainer<CachedLanguageDictionary> CachedLanguageDictionary { get; init; }
    public CachedStateContainer<CachedEnvironmentState> CachedEnvironmentState { get; init; }
    public CachedStateContainer<CachedApplicationState> CachedApplicationState { get; init; }
    /// <summary>
    /// This is the only member without a container, so it has no per-entry cache wrapping.
    /// </summary>
    public ApplicationVersionReference CachedApplicationIds { get; init; }
    public CachedStateContainer<CachedApplicationPackageState> CachedApplicationPackageState { get; init; }
    /// <summary>
    /// This maps an identifier Guid to that identifier's variables, so a lookup for an unknown Guid
    /// finds no entry.
    /// </summary>
    public CachedStateContainer<Dictionary<Guid, List<VariableDto>>> CachedApplicationVariables { get; init; }
    public CachedStateContainer<CachedNavApplicationTreeState> CachedNavApplicationTreeState { get; init; }
}
