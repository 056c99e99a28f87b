using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Client.Web.Component.Shared.Services
{
    [JsonSourceGenerationOptions(GenerationMode = JsonSourceGenerationMode.Metadata)]
    [JsonSerializable(typeof(bool))]
    [JsonSerializable(typeof(int))]
    [JsonSerializable(typeof(string))]
    [JsonSerializable(typeof(List<string>))]
    internal partial class SettingStoreJsonContext : JsonSerializerContext
    {
    }
}
