using ElbeRix.Flow.Engine.Graph.Export;
using ElbeRix.Flow.Engine.Runtime.Data.LanguageImplementations;

namespace Client.Core.Storage;

/// <summary>
/// Contains basic information about the task and the execution graph.
/// This object will not be persisted, effectively making the use of <see cref="GraphAsData"/> safe.
/// </summary>
public record RunningInboxTaskMetadataDao(
    string TaskType,
    DateTimeOffset StartedAt,
    [property: System.Text.Json.Serialization.JsonIgnore]
    GraphAsData GraphAsData
);
