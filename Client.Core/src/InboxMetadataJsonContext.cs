namespace Client.Core;

using System.Text.Json.Serialization;

[JsonSerializable(typeof(Client.Core.Storage.InboxMetadata))]
public partial class InboxMetadataJsonContext : System.Text.Json.Serialization.JsonSerializerContext
{
}
