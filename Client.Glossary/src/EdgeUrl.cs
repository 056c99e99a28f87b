/*
 * Wraps a URL string in its own type and serializes it as the bare string, with no validation or
 * normalization when reading or writing.
 */
using System.Text.Json.Serialization;

namespace Client.Glossary;

[JsonConverter(typeof(EdgeUrlConverter))]
public readonly record struct EdgeUrl(string Value)
{
    public static explicit operator EdgeUrl(string value) => new(value);
    public static implicit operator string(EdgeUrl value) => value.Value;
    public override string ToString() => Value;
}
public class EdgeUrlConverter : JsonConverter<EdgeUrl>
{
    public override void Write(System.Text.Json.Utf8JsonWriter writer, EdgeUrl value, System.Text.Json.JsonSerializerOptions options) => writer.WriteStringValue(value.ToString());
    public override void WriteAsPropertyName(System.Text.Json.Utf8JsonWriter writer, EdgeUrl value, System.Text.Json.JsonSerializerOptions options) => writer.WritePropertyName(value.ToString());
    /// <summary>
    /// Any JSON string is taken as is; a JSON null yields an EdgeUrl whose Value is null.
    /// </summary>
    public override EdgeUrl Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options) => new(reader.GetString()!);
    public override EdgeUrl ReadAsPropertyName(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options) => new(reader.GetString()!);
}
