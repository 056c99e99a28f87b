using System.Text.Json.Serialization;

namespace Client.Core;

[JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true)]
[JsonSerializable(typeof(Client.Core.Authentication.ExchangeTokenResult))]
public partial class TokenExchangeJsonContext : JsonSerializerContext;
