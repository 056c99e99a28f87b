/*
 * Wraps a Guid as a separate session identifier type and carries it through System.Text.Json as a
 * plain string, both as a value and as a dictionary key.
 */
using System.Text.Json.Serialization;

namespace Client.Glossary;

[JsonConverter(typeof(DiagnosticSessionIdConverter))]
public readonly record struct DiagnosticSessionId(Guid Value)
{
    /// <summary>
    /// Wrapping a Guid needs an explicit cast, whereas unwrapping back to Guid happens implicitly.
    /// </summary>
    public static explicit operator DiagnosticSessionId(Guid value) => new(value);
    public static implicit operator Guid(DiagnosticSessionId value) => value.Value;
    public override string ToString() => Value.ToString();
}
public class DiagnosticSessionIdConverter : JsonConverter<DiagnosticSessionId>
{
    public override void Write(System.Text.Json.Utf8JsonWriter writer, DiagnosticSessionId value, System.Text.Json.JsonSerializerOptions options) => writer.WriteStringValue(value.ToString());
    public override void WriteAsPropertyName(System.Text.Json.Utf8JsonWriter writer, DiagnosticSessionId value, System.Text.Json.JsonSerializerOptions options) => writer.WritePropertyName(value.ToString());
    /// <summary>
    /// Accepts any text Guid.Parse takes, not only the hyphenated form that Write produces; a JSON
    /// null or a malformed string throws.
    /// </summary>
    public override DiagnosticSessionId Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options) => new(Guid.Parse(reader.GetString()!));
    public override DiagnosticSessionId ReadAsPropertyName(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options) => new(Guid.Parse(reader.GetString()!));
}
