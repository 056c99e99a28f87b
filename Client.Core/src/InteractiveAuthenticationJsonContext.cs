using System.Text.Json.Serialization;
using Client.Core.Contract;

namespace Client.Core
{
	/// <summary>
	/// Source-generated JSON context for serialization of interactive authentication contracts.
	/// </summary>
	[JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true)]
	[JsonSerializable(typeof(InteractiveAuthenticationContractBaseDto))]
	[JsonSerializable(typeof(OpenIdInteractiveAuthenticationContract))]
	[JsonSerializable(typeof(OAuthInteractiveAuthenticationContract))]
	public partial class InteractiveAuthenticationJsonContext : JsonSerializerContext
	{
	}
}
