/*
 * Converts a PreloadReference to and from a '|'-joined string of app id, component id and
 * component version, so it works both as a JSON value and as a dictionary key. A two-part string
 * is read as component id and version, with an empty app id.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Client.Glossary;

namespace Client.Core;

public sealed class DictionaryPreloadReferenceKeyJsonConverter : JsonConverter<PreloadReference>
{
    private const char Delimiter = '|';
    
    public override PreloadReference Read(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options)
    {
        var split = reader.GetString()!
            .Split(Delimiter);

        // Any other part count takes the three-part path, which reads only the first three parts.
        if (split.Length == 2)
        {
            // "old"
            return new PreloadReference(
                new AppId(Guid.Empty),
                new AppId(Guid.Parse(split[0])),
                new AppVersion(Guid.Parse(split[1])));
        }

        return new PreloadReference(
            new AppId(Guid.Parse(split[0])),
            new AppId(Guid.Parse(split[1])),
            new AppVersion(Guid.Parse(split[2])));
    }

    public override void Write(
        Utf8JsonWriter writer,
        PreloadReference preloadReference,
        JsonSerializerOptions options)
    {
        writer.WriteStringValue(BuildKey(preloadReference));
    }

    public override void WriteAsPropertyName(
        Utf8JsonWriter writer,
        PreloadReference preloadReference,
        JsonSerializerOptions options)
    {
        writer.WritePropertyName(BuildKey(preloadReference));
    }

    public override PreloadReference ReadAsPropertyName(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options)
    {
        // Property names share the value format.
        return Read(ref reader, typeToConvert, options);
    }

    private static string BuildKey(PreloadReference preloadReference)
    {
        // The order is app id, component id, component version, matching the positions the
        // three-part read expects.
        return string.Join(Delimiter, [
            preloadReference.AppId.Value.ToString(), 
            preloadReference.ComponentId.Value.ToString(), 
            preloadReference.ComponentVersion.Value.ToString()
        ]);
    }
}
