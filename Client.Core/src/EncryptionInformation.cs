using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace Client.Core;

/// <summary>
/// The keys a job's applications were encrypted with, and the seed they came from.
/// </summary>
[JsonConverter(typeof(JsonConverter))]
public partial class EncryptionInformation(Dictionary<string, string> applicationKeys, string? seed)
{
    public ImmutableDictionary<string, string> ApplicationKeys { get; } = applicationKeys.ToImmutableDictionary();
    public string? Seed { get; } = seed;

    public sealed class DTO
    {
        public Dictionary<string, string> ApplicationKeys { get; init; } = [];
        public string? Seed { get; init; }
    }
}
