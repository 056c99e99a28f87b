/*
 * Wraps inbox Guids in a dedicated record struct whose converter writes and reads them as JSON
 * strings, also when they are dictionary keys.
 */
using System.Text.Json.Serialization;

namespace Client.Glossary;

[JsonConverter(typeof(InboxIdConverter))]
public readonly record struct InboxId(Guid Value)
{
    public static explicit operator InboxId(Guid value) => new(value);
    public static implicit operator Guid(InboxId value) => value.Value;
    /// <summary>
    /// Returns the bare Guid text with no type prefix, and both write paths in the converter depend
    /// on it.
    /// </summary>
    public override string ToString() => Value.ToString();
}
public class InboxIdConverter : JsonConverter<InboxId>
{
    public override void Write(System.Text.Json.Utf8JsonWriter writer, InboxId value, System.Text.Json.JsonSerializerOptions options) => writer.WriteStringValue(value.ToString());
    public override void WriteAsPropertyName(System.Text.Json.Utf8JsonWriter writer, InboxId value, System.Text.Json.JsonSerializerOptions options) => writer.WritePropertyName(value.ToString());
    /// <summary>
    /// A token other than a string or null makes GetString throw InvalidOperationException, and a
    /// null makes Guid.Parse throw.
    /// </summary>
    public override InboxId Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options) => new(Guid.Parse(reader.GetString()!));
    public override InboxId ReadAsPropertyName(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options) => new(Guid.Parse(reader.GetString()!));
}
