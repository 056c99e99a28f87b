/*
 * Wraps a task id string, unlike the Guid-based ids beside it, and passes it through JSON
 * unchanged as a string.
 */
using System.Text.Json.Serialization;

namespace Client.Glossary;

[JsonConverter(typeof(InboxTaskIdConverter))]
public readonly record struct InboxTaskId(string Value)
{
    public static implicit operator string(InboxTaskId taskId) => taskId.Value;
    public static explicit operator InboxTaskId(string value) => new(value);
    public override string ToString() => Value;
}
public class InboxTaskIdConverter : JsonConverter<InboxTaskId>
{
    public override void Write(System.Text.Json.Utf8JsonWriter writer, InboxTaskId value, System.Text.Json.JsonSerializerOptions options) => writer.WriteStringValue(value.ToString());
    public override void WriteAsPropertyName(System.Text.Json.Utf8JsonWriter writer, InboxTaskId value, System.Text.Json.JsonSerializerOptions options) => writer.WritePropertyName(value.ToString());
    /// <summary>
    /// There is no parsing step, so any JSON string is accepted, and a JSON null gives an
    /// InboxTaskId whose Value is null.
    /// </summary>
    public override InboxTaskId Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options) => new(reader.GetString()!);
    public override InboxTaskId ReadAsPropertyName(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options) => new(reader.GetString()!);
}
