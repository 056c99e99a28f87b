using System.Text.Json;
using System.Text.Json.Serialization;

namespace Client.Glossary;

/// <summary>
/// Stores a GUID-backed id as its GUID string, both as a value and as a dictionary key, so it
/// round-trips through JSON text. Each id names its own converter, which says how it is made.
/// </summary>
public abstract class GuidIdConverter<TId> : JsonConverter<TId>
{
    protected abstract TId Create(Guid value);

    public override void Write(Utf8JsonWriter writer, TId value, JsonSerializerOptions options) => writer.WriteStringValue(value!.ToString());

    public override void WriteAsPropertyName(Utf8JsonWriter writer, TId value, JsonSerializerOptions options) => writer.WritePropertyName(value!.ToString()!);

    public override TId Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) => Create(Guid.Parse(reader.GetString()!));

    public override TId ReadAsPropertyName(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) => Read(ref reader, typeToConvert, options);
}
