using System.Text.Json.Serialization;

namespace Client.Web.Component.Shared.Misc;

[JsonSourceGenerationOptions(GenerationMode = JsonSourceGenerationMode.Metadata)]
[JsonSerializable(typeof(Dictionary<Guid, Guid>))]
internal partial class ComponentVersionsJsonContext : JsonSerializerContext;
