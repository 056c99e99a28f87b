using System.Text.Json.Serialization;

namespace Client.Glossary;

/// <summary>
/// The unique instance id of the Step.
/// </summary>
[JsonConverter(typeof(StepInstanceIdConverter))]
public readonly record struct StepInstanceId(Guid Value)
{
    /// <summary>
    /// Converts a raw <see cref="Guid"/> into a strongly typed <see cref="StepInstanceId"/>.
    /// </summary>
    public static explicit operator StepInstanceId(Guid value) => new(value);

    /// <summary>
    /// Converts a <see cref="StepInstanceId"/> back to its underlying <see cref="Guid"/> representation.
    /// </summary>
    public static implicit operator Guid(StepInstanceId value) => value.Value;

    /// <inheritdoc />
    public override string ToString()
    {
        // The JSON converter writes this text, so the format must remain one that Guid.Parse
        // accepts when reading.
        return Value.ToString();
    }

    /// <summary>
    /// Replaces the compiler-made member printer so containing records show "Value = " and the bare
    /// GUID text.
    /// </summary>
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        builder.Append("Value = ");
        // Same text as ToString, so logs and JSON agree for the same id.
        builder.Append(Value.ToString());
        // Returning true signals that a member was printed, so the record printer adds padding
        // before the closing brace.
        return true;
    }
}

/// <summary>
/// Serializes and deserializes <see cref="StepInstanceId"/> values using their string representation.
/// </summary>
public class StepInstanceIdConverter : JsonConverter<StepInstanceId>
{
    /// <inheritdoc />
    public override void Write(
        System.Text.Json.Utf8JsonWriter writer,
        StepInstanceId value,
        System.Text.Json.JsonSerializerOptions options)
        => writer.WriteStringValue(value.ToString());

    /// <inheritdoc />
    public override void WriteAsPropertyName(
        System.Text.Json.Utf8JsonWriter writer,
        StepInstanceId value,
        System.Text.Json.JsonSerializerOptions options)
        => writer.WritePropertyName(value.ToString());

    /// <inheritdoc />
    public override StepInstanceId Read(
        ref System.Text.Json.Utf8JsonReader reader,
        Type typeToConvert,
        System.Text.Json.JsonSerializerOptions options)
        => new StepInstanceId(Guid.Parse(reader.GetString()!));

    /// <inheritdoc />
    public override StepInstanceId ReadAsPropertyName(
        ref System.Text.Json.Utf8JsonReader reader,
        Type typeToConvert,
        System.Text.Json.JsonSerializerOptions options)
        => new StepInstanceId(Guid.Parse(reader.GetString()!));
}
