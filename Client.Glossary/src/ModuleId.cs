/*
 * Wraps module Guids in their own record struct and gives it a converter, so JSON sees a plain
 * Guid string rather than a nested object.
 */
using System.Text.Json.Serialization;

namespace Client.Glossary;

[JsonConverter(typeof(ModuleIdConverter))]
public readonly record struct ModuleId(Guid Value)
{
    /// <summary>
    /// Creating a ModuleId from a Guid takes an explicit cast, while any ModuleId passes implicitly
    /// where a Guid is expected.
    /// </summary>
    public static explicit operator ModuleId(Guid value) => new(value);
    public static implicit operator Guid(ModuleId value) => value.Value;
    public override string ToString() => Value.ToString();
}
public class ModuleIdConverter : JsonConverter<ModuleId>
{
    public override void Write(System.Text.Json.Utf8JsonWriter writer, ModuleId value, System.Text.Json.JsonSerializerOptions options) => writer.WriteStringValue(value.ToString());
    /// <summary>
    /// Lets a ModuleId key a dictionary in JSON, with the key text identical to what Write
    /// produces.
    /// </summary>
    public override void WriteAsPropertyName(System.Text.Json.Utf8JsonWriter writer, ModuleId value, System.Text.Json.JsonSerializerOptions options) => writer.WritePropertyName(value.ToString());
    public override ModuleId Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options) => new(Guid.Parse(reader.GetString()!));
    public override ModuleId ReadAsPropertyName(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options) => new(Guid.Parse(reader.GetString()!));
}
