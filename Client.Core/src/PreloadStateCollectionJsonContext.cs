using System.Text.Json.Serialization;

namespace Client.Core
{
  [JsonSerializable(typeof(Client.Core.Storage.PreloadStateCollection))]
  [JsonSourceGenerationOptions(
    PropertyNameCaseInsensitive = true,
    Converters = new[] { typeof(DictionaryPreloadReferenceKeyJsonConverter) }
  )]
  public partial class PreloadStateCollectionJsonContext : JsonSerializerContext
  {
  }
}
