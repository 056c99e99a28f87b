using System.Text.Json.Serialization;

namespace Client.Glossary;

/// <summary>
/// The unique id of the Step.
/// </summary>
[JsonConverter(typeof(StepIdConverter))]
public readonly record struct StepId(Guid Value)
{
    /// <summary>
    /// Converts a raw <see cref="Guid"/> into a strongly typed <see cref="StepId"/>.
    /// </summary>
    public static explicit operator StepId(Guid value) => new(value);

    /// <summary>
    /// Converts a <see cref="StepId"/> back to its underlying <see cref="Guid"/> representation.
    /// </summary>
    public static implicit operator Guid(StepId value) => value.Value;

    /// <inheritdoc />
    public override string ToString()
    {
        // JSON output depends on this text, and the converter reads it back with Guid.Parse, so
        // any change must stay parseable.
        return Value.ToString();
    }

    /// <summary>
    /// Overrides the generated record printer so a containing record prints this id as "Value = "
    /// plus the GUID.
    /// </summary>
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        builder.Append("Value = ");
        // Uses the default GUID format, the same as ToString and the JSON form.
        builder.Append(Value.ToString());
        // True makes the caller add a space before the closing brace.
        return true;
    }
}

/// <summary>
/// Serializes and deserializes <see cref="StepId"/> values using their string representation.
/// </summary>
public class StepIdConverter : JsonConverter<StepId>
{
    /// <inheritdoc />
    public override void Write(
        System.Text.Json.Utf8JsonWriter writer,
        StepId value,
        System.Text.Json.JsonSerializerOptions options)
        => writer.WriteStringValue(value.ToString());

    /// <inheritdoc />
    public override void WriteAsPropertyName(
        System.Text.Json.Utf8JsonWriter writer,
        StepId value,
        System.Text.Json.JsonSerializerOptions options)
        => writer.WritePropertyName(value.ToString());

    /// <inheritdoc />
    public override StepId Read(
        ref System.Text.Json.Utf8JsonReader reader,
        Type typeToConvert,
        System.Text.Json.JsonSerializerOptions options)
        => new StepId(Guid.Parse(reader.GetString()!));

    /// <inheritdoc />
    public override StepId ReadAsPropertyName(
        ref System.Text.Json.Utf8JsonReader reader,
        Type typeToConvert,
        System.Text.Json.JsonSerializerOptions options)
        => new StepId(Guid.Parse(reader.GetString()!));
}
