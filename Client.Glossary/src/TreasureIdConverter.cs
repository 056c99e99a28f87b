/*
 * Maps TreasureId to and from a JSON string built from its Guid, both as an ordinary value and as
 * an object property name.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Client.Glossary;

public class TreasureIdConverter : JsonConverter<TreasureId>
{
    public override void Write(Utf8JsonWriter writer, TreasureId value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.ToString());
    }

    public override void WriteAsPropertyName(Utf8JsonWriter writer, TreasureId value, JsonSerializerOptions options)
    {
        writer.WritePropertyName(value.ToString());
    }

    public override TreasureId Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Guid.Parse throws on a JSON null or a malformed string, so bad input fails
        // deserialization rather than yielding an id.
        return new TreasureId(Guid.Parse(reader.GetString()!));
    }

    /// <summary>
    /// The property-name overloads let TreasureId serve as a dictionary key in JSON.
    /// </summary>
    public override TreasureId ReadAsPropertyName(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        return new TreasureId(Guid.Parse(reader.GetString()!));
    }
}
