using System.Text.Json.Serialization;

namespace Client.Glossary;

/// <summary>
/// The unique ID of the system variable.
/// </summary>
[JsonConverter(typeof(SystemVariableIdConverter))]
public readonly record struct SystemVariableId(Guid Value)
{
    /// <summary>
    /// Converts a raw <see cref="Guid"/> into a strongly typed <see cref="SystemVariableId"/>.
    /// </summary>
    public static explicit operator SystemVariableId(Guid value) => new(value);

    /// <summary>
    /// Converts a <see cref="SystemVariableId"/> back to its underlying <see cref="Guid"/> representation.
    /// </summary>
    public static implicit operator Guid(SystemVariableId value) => value.Value;

    /// <inheritdoc />
    public override string ToString()
    {
        // Serialization goes through this method, so the format must stay parseable by Guid.Parse
        // in the converter's Read.
        return Value.ToString();
    }

    /// <summary>
    /// Overrides the generated record member printer so containing records show "Value = " followed
    /// by the GUID text.
    /// </summary>
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        builder.Append("Value = ");
        // Uses the default GUID format, matching ToString and the JSON output.
        builder.Append(Value.ToString());
        // True tells the caller to add a space before the closing brace.
        return true;
    }
}

/// <summary>
/// Serializes and deserializes <see cref="SystemVariableId"/> values using their string representation.
/// </summary>
public class SystemVariableIdConverter : JsonConverter<SystemVariableId>
{
    /// <inheritdoc />
    public override void Write(
        System.Text.Json.Utf8JsonWriter writer,
        SystemVariableId value,
        System.Text.Json.JsonSerializerOptions options)
        => writer.WriteStringValue(value.ToString());

    /// <inheritdoc />
    public override void WriteAsPropertyName(
        System.Text.Json.Utf8JsonWriter writer,
        SystemVariableId value,
        System.Text.Json.JsonSerializerOptions options)
        => writer.WritePropertyName(value.ToString());

    /// <inheritdoc />
    public override SystemVariableId Read(
        ref System.Text.Json.Utf8JsonReader reader,
        Type typeToConvert,
        System.Text.Json.JsonSerializerOptions options)
        => new SystemVariableId(Guid.Parse(reader.GetString()!));

    /// <inheritdoc />
    public override SystemVariableId ReadAsPropertyName(
        ref System.Text.Json.Utf8JsonReader reader,
        Type typeToConvert,
        System.Text.Json.JsonSerializerOptions options)
        => new SystemVariableId(Guid.Parse(reader.GetString()!));
}
