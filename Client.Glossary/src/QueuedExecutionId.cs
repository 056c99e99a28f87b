using System.Text.Json.Serialization;

namespace Client.Glossary;

/// <summary>
/// The unique id of the queued execution
/// </summary>
[JsonConverter(typeof(QueuedExecutionIdConverter))]
public readonly record struct QueuedExecutionId(Guid Value)
{
    /// <summary>
    /// Converts a raw <see cref="Guid"/> into a strongly typed <see cref="QueuedExecutionId"/>.
    /// </summary>
    public static explicit operator QueuedExecutionId(Guid value) => new(value);

    /// <summary>
    /// Converts a <see cref="QueuedExecutionId"/> back to its underlying <see cref="Guid"/> representation.
    /// </summary>
    public static implicit operator Guid(QueuedExecutionId value) => value.Value;

    /// <inheritdoc />
    public override string ToString()
    {
        // The JSON converter serializes through this method, so changing the format here breaks
        // round trips with existing stored or sent values.
        return Value.ToString();
    }

    /// <summary>
    /// Replaces the compiler-generated printer so containing records print "Value = " plus the GUID
    /// text for this id.
    /// </summary>
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        builder.Append("Value = ");
        // Matches ToString, so the printed and serialized forms of the id are the same.
        builder.Append(Value.ToString());
        // Returning true makes the caller append a space before the closing brace.
        return true;
    }
}

/// <summary>
/// Serializes and deserializes <see cref="QueuedExecutionId"/> values using their string representation.
/// </summary>
public class QueuedExecutionIdConverter : JsonConverter<QueuedExecutionId>
{
    /// <inheritdoc />
    public override void Write(
        System.Text.Json.Utf8JsonWriter writer,
        QueuedExecutionId value,
        System.Text.Json.JsonSerializerOptions options)
        => writer.WriteStringValue(value.ToString());

    /// <inheritdoc />
    public override void WriteAsPropertyName(
        System.Text.Json.Utf8JsonWriter writer,
        QueuedExecutionId value,
        System.Text.Json.JsonSerializerOptions options)
        => writer.WritePropertyName(value.ToString());

    /// <inheritdoc />
    public override QueuedExecutionId Read(
        ref System.Text.Json.Utf8JsonReader reader,
        Type typeToConvert,
        System.Text.Json.JsonSerializerOptions options)
        => new QueuedExecutionId(Guid.Parse(reader.GetString()!));

    /// <inheritdoc />
    public override QueuedExecutionId ReadAsPropertyName(
        ref System.Text.Json.Utf8JsonReader reader,
        Type typeToConvert,
        System.Text.Json.JsonSerializerOptions options)
        => new QueuedExecutionId(Guid.Parse(reader.GetString()!));
}
