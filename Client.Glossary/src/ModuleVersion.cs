using System.Text.Json.Serialization;

namespace Client.Glossary;

/// <summary>
/// The unique id of the module version.
/// </summary>
[JsonConverter(typeof(ModuleVersionConverter))]
public readonly record struct ModuleVersion(Guid Value)
{
    /// <summary>
    /// Converts a raw <see cref="Guid"/> into a strongly typed <see cref="ModuleVersion"/>.
    /// </summary>
    public static explicit operator ModuleVersion(Guid value) => new(value);

    /// <summary>
    /// Converts a <see cref="ModuleVersion"/> back to its underlying <see cref="Guid"/> representation.
    /// </summary>
    public static implicit operator Guid(ModuleVersion value) => value.Value;
    
    /// <summary>
    /// Converts a <see cref="ModuleVersion"/> to a <see cref="LibraryItemVersion"/>.
    /// </summary>
    public static implicit operator LibraryItemVersion(ModuleVersion v) => new(v.Value);
    
    /// <inheritdoc />
    public override string ToString()
    {
        // Guid.ToString() with no format yields the lowercase hyphenated "D" form, and the
        // converter writes exactly this text to JSON, so changing it changes the wire format.
        return Value.ToString();
    }

    /// <summary>
    /// Replaces the record's generated member printer, so the compiler-made ToString of a
    /// containing record prints this id as "Value = " plus the GUID text.
    /// </summary>
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        // The label is kept so record printing matches the shape the compiler would generate for
        // the single Value member.
        builder.Append("Value = ");
        builder.Append(Value.ToString());
        // Returning true tells the record printer that members were written, so it adds the
        // trailing space before the closing brace.
        return true;
    }
}

/// <summary>
/// Serializes and deserializes <see cref="ModuleVersion"/> values using their string representation.
/// </summary>
public class ModuleVersionConverter : JsonConverter<ModuleVersion>
{
    /// <inheritdoc />
    public override void Write(
        System.Text.Json.Utf8JsonWriter writer,
        ModuleVersion value,
        System.Text.Json.JsonSerializerOptions options)
        => writer.WriteStringValue(value.ToString());

    /// <inheritdoc />
    public override void WriteAsPropertyName(
        System.Text.Json.Utf8JsonWriter writer,
        ModuleVersion value,
        System.Text.Json.JsonSerializerOptions options)
        => writer.WritePropertyName(value.ToString());

    /// <inheritdoc />
    public override ModuleVersion Read(
        ref System.Text.Json.Utf8JsonReader reader,
        Type typeToConvert,
        System.Text.Json.JsonSerializerOptions options)
        => new ModuleVersion(Guid.Parse(reader.GetString()!));

    /// <inheritdoc />
    public override ModuleVersion ReadAsPropertyName(
        ref System.Text.Json.Utf8JsonReader reader,
        Type typeToConvert,
        System.Text.Json.JsonSerializerOptions options)
        => new ModuleVersion(Guid.Parse(reader.GetString()!));
}
