#nullable enable annotations

namespace Client.Core
{
    using Client.Core.Storage;
    using System.Text.Json.Serialization;

    [JsonSerializable(typeof(InboxRunningTasksMetadata))]
    public partial class InboxRunningTasksMetadataJsonContext : JsonSerializerContext
    {
    }
}
