using System.Text.Json.Serialization;

namespace Client.Glossary;

/// <summary>
/// Id of the element in the NAV.App Json Schema
/// </summary>
[JsonConverter(typeof(NavAppElementIdConverter))]
public readonly record struct NavAppElementId(string Value)
{
    /// <inheritdoc />
    public static implicit operator string(NavAppElementId elementId) => elementId.Value;

    /// <summary>
    /// Converts a raw <see cref="string"/> into a strongly typed <see cref="NavAppElementId"/>.
    /// </summary>
    public static explicit operator NavAppElementId(string value) => new(value);

    /// <inheritdoc />
    public override string ToString()
    {
        // Returns the raw text unchanged, so a default struct gives null here and the JSON
        // converter would then write null rather than a string.
        return Value;
    }

    /// <summary>
    /// Overrides the record's generated member printer so nested record output shows "Value = "
    /// followed by the raw element text.
    /// </summary>
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        builder.Append("Value = ");
        // Appending a null Value appends nothing, so a default id prints as "Value = " with no
        // text after it.
        builder.Append(Value);
        // True signals that a member was written, so the caller adds a space before the closing
        // brace.
        return true;
    }
}

/// <summary>
/// Serializes and deserializes <see cref="NavAppElementId"/> values using their string representation.
/// </summary>
public class NavAppElementIdConverter : JsonConverter<NavAppElementId>
{
    /// <inheritdoc />
    public override void Write(
        System.Text.Json.Utf8JsonWriter writer,
        NavAppElementId value,
        System.Text.Json.JsonSerializerOptions options)
        => writer.WriteStringValue(value.ToString());

    /// <inheritdoc />
    public override void WriteAsPropertyName(
        System.Text.Json.Utf8JsonWriter writer,
        NavAppElementId value,
        System.Text.Json.JsonSerializerOptions options)
        => writer.WritePropertyName(value.ToString());

    /// <inheritdoc />
    public override NavAppElementId Read(
        ref System.Text.Json.Utf8JsonReader reader,
        Type typeToConvert,
        System.Text.Json.JsonSerializerOptions options)
        => new NavAppElementId(reader.GetString()!);

    /// <inheritdoc />
    public override NavAppElementId ReadAsPropertyName(
        ref System.Text.Json.Utf8JsonReader reader,
        Type typeToConvert,
        System.Text.Json.JsonSerializerOptions options)
        => new NavAppElementId(reader.GetString()!);
}
