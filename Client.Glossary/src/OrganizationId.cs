using System.Text.Json.Serialization;

namespace Client.Glossary;

/// <summary>
/// The unique id of the organization.
/// </summary>
[JsonConverter(typeof(OrganizationIdConverter))]
public readonly record struct OrganizationId(Guid Value)
{
    /// <summary>
    /// Converts a raw <see cref="Guid"/> into a strongly typed <see cref="OrganizationId"/>.
    /// </summary>
    public static explicit operator OrganizationId(Guid value) => new(value);

    /// <summary>
    /// Converts a <see cref="OrganizationId"/> back to its underlying <see cref="Guid"/> representation.
    /// </summary>
    public static implicit operator Guid(OrganizationId value) => value.Value;

    /// <inheritdoc />
    public override string ToString()
    {
        // The converter writes this text to JSON, so any format change here changes the serialized
        // form, and Guid.Parse must still accept it on read.
        return Value.ToString();
    }

    /// <summary>
    /// Replaces the compiler-generated member printer, so containing records print this id as
    /// "Value = " followed by the GUID text.
    /// </summary>
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        builder.Append("Value = ");
        // Prints the plain GUID text, so logs and debugger output show the same text as the JSON
        // form.
        builder.Append(Value.ToString());
        // Returning true makes the record printer add a space before the closing brace.
        return true;
    }
}

/// <summary>
/// Serializes and deserializes <see cref="OrganizationId"/> values using their string representation.
/// </summary>
public class OrganizationIdConverter : JsonConverter<OrganizationId>
{
    /// <inheritdoc />
    public override void Write(
        System.Text.Json.Utf8JsonWriter writer,
        OrganizationId value,
        System.Text.Json.JsonSerializerOptions options)
        => writer.WriteStringValue(value.ToString());

    /// <inheritdoc />
    public override void WriteAsPropertyName(
        System.Text.Json.Utf8JsonWriter writer,
        OrganizationId value,
        System.Text.Json.JsonSerializerOptions options)
        => writer.WritePropertyName(value.ToString());

    /// <inheritdoc />
    public override OrganizationId Read(
        ref System.Text.Json.Utf8JsonReader reader,
        Type typeToConvert,
        System.Text.Json.JsonSerializerOptions options)
        => new OrganizationId(Guid.Parse(reader.GetString()!));

    /// <inheritdoc />
    public override OrganizationId ReadAsPropertyName(
        ref System.Text.Json.Utf8JsonReader reader,
        Type typeToConvert,
        System.Text.Json.JsonSerializerOptions options)
        => new OrganizationId(Guid.Parse(reader.GetString()!));
}
