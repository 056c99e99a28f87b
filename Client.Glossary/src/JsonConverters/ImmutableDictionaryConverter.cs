using System.Collections.Immutable;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Client.Glossary.JsonConverters;

/// <summary>
/// Writes an immutable dictionary as a JSON object whose property names are the keys in the form that
/// the key type's own converter gives them, so ids can be keys.
/// </summary>
public sealed class ImmutableDictionaryConverter<TKey, TValue> : JsonConverter<ImmutableDictionary<TKey, TValue>> where TKey : notnull
{
    public override ImmutableDictionary<TKey, TValue> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType != JsonTokenType.StartObject)
            throw new JsonException($"Expected an object for {typeToConvert}, got {reader.TokenType}.");

        var keyConverter = (JsonConverter<TKey>)options.GetConverter(typeof(TKey));
        var builder = ImmutableDictionary.CreateBuilder<TKey, TValue>();
        while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
        {
            var key = keyConverter.ReadAsPropertyName(ref reader, typeof(TKey), options);
            reader.Read();
            builder[key] = JsonSerializer.Deserialize<TValue>(ref reader, options)!;
        }

        return builder.ToImmutable();
    }

    public override void Write(Utf8JsonWriter writer, ImmutableDictionary<TKey, TValue> value, JsonSerializerOptions options)
    {
        var keyConverter = (JsonConverter<TKey>)options.GetConverter(typeof(TKey));
        writer.WriteStartObject();
        foreach (var (key, item) in value)
        {
            keyConverter.WriteAsPropertyName(writer, key, options);
            JsonSerializer.Serialize(writer, item, options);
        }
        writer.WriteEndObject();
    }
}
