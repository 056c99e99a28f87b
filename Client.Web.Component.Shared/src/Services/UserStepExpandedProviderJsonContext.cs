using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Client.Web.Component.Shared.Services
{
    [JsonSourceGenerationOptions(GenerationMode = JsonSourceGenerationMode.Metadata)]
    [JsonSerializable(typeof(Dictionary<string, bool>))]
    internal partial class UserStepExpandedProviderJsonContext : JsonSerializerContext
    {
    }
}
