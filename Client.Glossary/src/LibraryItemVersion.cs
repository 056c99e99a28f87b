/*
 * Holds a library item version as a Guid wrapper that defines equality but no ordering and
 * serializes it as a JSON string; it is the Version part of LibraryItemContentKey.
 */
using System.Text.Json.Serialization;

namespace Client.Glossary;

[JsonConverter(typeof(LibraryItemVersionConverter))]
public readonly record struct LibraryItemVersion(Guid Value)
{
    /// <summary>
    /// Creating a version takes an explicit cast, while the wrapper converts implicitly back to
    /// Guid.
    /// </summary>
    public static explicit operator LibraryItemVersion(Guid value) => new(value);
    public static implicit operator Guid(LibraryItemVersion value) => value.Value;
    public override string ToString() => Value.ToString();
}
public class LibraryItemVersionConverter : JsonConverter<LibraryItemVersion>
{
    public override void Write(System.Text.Json.Utf8JsonWriter writer, LibraryItemVersion value, System.Text.Json.JsonSerializerOptions options) => writer.WriteStringValue(value.ToString());
    public override void WriteAsPropertyName(System.Text.Json.Utf8JsonWriter writer, LibraryItemVersion value, System.Text.Json.JsonSerializerOptions options) => writer.WritePropertyName(value.ToString());
    /// <summary>
    /// Any Guid text that Guid.Parse accepts becomes a version; anything else, including a JSON
    /// null, throws during deserialization.
    /// </summary>
    public override LibraryItemVersion Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options) => new(Guid.Parse(reader.GetString()!));
    public override LibraryItemVersion ReadAsPropertyName(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options) => new(Guid.Parse(reader.GetString()!));
}
