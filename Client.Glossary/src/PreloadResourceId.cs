using System.Text.Json.Serialization;

namespace Client.Glossary;

/// <summary>
/// ID of the preload resource.
/// </summary>
[JsonConverter(typeof(PreloadResourceIdConverter))]
public readonly record struct PreloadResourceId(Guid Value)
{
    /// <summary>
    /// Converts a raw <see cref="Guid"/> into a strongly typed <see cref="PreloadResourceId"/>.
    /// </summary>
    public static explicit operator PreloadResourceId(Guid value) => new(value);

    /// <summary>
    /// Converts a <see cref="PreloadResourceId"/> back to its underlying <see cref="Guid"/> representation.
    /// </summary>
    public static implicit operator Guid(PreloadResourceId value) => value.Value;

    /// <inheritdoc />
    public override string ToString()
    {
        // JSON writes this exact text, and the Read side must be able to Guid.Parse it back, so
        // the two must stay in step.
        return Value.ToString();
    }

    /// <summary>
    /// Overrides the generated record member printer so containing records show "Value = " and the
    /// GUID text.
    /// </summary>
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        builder.Append("Value = ");
        // Same text as ToString, so printed records and JSON show the id identically.
        builder.Append(Value.ToString());
        // True tells the record printer that a member was written, so it pads before the closing
        // brace.
        return true;
    }
}

/// <summary>
/// Serializes and deserializes <see cref="PreloadResourceId"/> values using their string representation.
/// </summary>
public class PreloadResourceIdConverter : JsonConverter<PreloadResourceId>
{
    /// <inheritdoc />
    public override void Write(
        System.Text.Json.Utf8JsonWriter writer,
        PreloadResourceId value,
        System.Text.Json.JsonSerializerOptions options)
        => writer.WriteStringValue(value.ToString());

    /// <inheritdoc />
    public override void WriteAsPropertyName(
        System.Text.Json.Utf8JsonWriter writer,
        PreloadResourceId value,
        System.Text.Json.JsonSerializerOptions options)
        => writer.WritePropertyName(value.ToString());

    /// <inheritdoc />
    public override PreloadResourceId Read(
        ref System.Text.Json.Utf8JsonReader reader,
        Type typeToConvert,
        System.Text.Json.JsonSerializerOptions options)
        => new PreloadResourceId(Guid.Parse(reader.GetString()!));

    /// <inheritdoc />
    public override PreloadResourceId ReadAsPropertyName(
        ref System.Text.Json.Utf8JsonReader reader,
        Type typeToConvert,
        System.Text.Json.JsonSerializerOptions options)
        => new PreloadResourceId(Guid.Parse(reader.GetString()!));
}
