/*
 * Writes UserId as its Guid string and parses it back, both as a value and as a dictionary key
 * name.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Client.Glossary;

public class UserIdConverter : JsonConverter<UserId>
{
    public override void Write(Utf8JsonWriter writer, UserId value, JsonSerializerOptions options)
    {
        // UserId.ToString returns the Guid's default hyphenated 36-character form.
        writer.WriteStringValue(value.ToString());
    }

    public override void WriteAsPropertyName(Utf8JsonWriter writer, UserId value, JsonSerializerOptions options)
    {
        writer.WritePropertyName(value.ToString());
    }

    public override UserId Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // A JSON null or non-Guid string makes Guid.Parse throw, which stops deserialization.
        return new UserId(Guid.Parse(reader.GetString()!));
    }

    public override UserId ReadAsPropertyName(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        return new UserId(Guid.Parse(reader.GetString()!));
    }
}
