/*
 * Wraps environment Guids in a type distinct from the other id wrappers and maps them to JSON
 * strings in the Guid's default hyphenated form.
 */
using System.Text.Json.Serialization;

namespace Client.Glossary;

[JsonConverter(typeof(EnvironmentIdConverter))]
public readonly record struct EnvironmentId(Guid Value)
{
    public static explicit operator EnvironmentId(Guid value) => new(value);
    public static implicit operator Guid(EnvironmentId value) => value.Value;
    public override string ToString() => Value.ToString();
}
public class EnvironmentIdConverter : JsonConverter<EnvironmentId>
{
    public override void Write(System.Text.Json.Utf8JsonWriter writer, EnvironmentId value, System.Text.Json.JsonSerializerOptions options) => writer.WriteStringValue(value.ToString());
    /// <summary>
    /// Used when an EnvironmentId is a dictionary key, writing the same text as Write so that keys
    /// and values match.
    /// </summary>
    public override void WriteAsPropertyName(System.Text.Json.Utf8JsonWriter writer, EnvironmentId value, System.Text.Json.JsonSerializerOptions options) => writer.WritePropertyName(value.ToString());
    /// <summary>
    /// Throws on text that is not a Guid, and on a JSON null, so bad input fails the whole
    /// deserialization call.
    /// </summary>
    public override EnvironmentId Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options) => new(Guid.Parse(reader.GetString()!));
    public override EnvironmentId ReadAsPropertyName(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options) => new(Guid.Parse(reader.GetString()!));
}
