using System.Text.Json.Serialization;
namespace Client.Core
{
    [JsonSerializable(typeof(ClientStateDao))]
    [JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true)]
    internal partial class ClientStateDaoJsonContext : JsonSerializerContext
    {
    }
}
