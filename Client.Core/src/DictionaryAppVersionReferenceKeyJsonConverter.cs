/*
 * Converts an AppVersionReference to and from a single string holding the app id and app version
 * guids joined by '|'. Because the same format serves as a JSON value and as a property name, the
 * reference can be used as a dictionary key. Reading also accepts a string holding only an app id,
 * which yields an empty app version.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Client.Glossary;

namespace Client.Core;

public sealed class DictionaryAppVersionReferenceKeyJsonConverter : JsonConverter<AppVersionReference>
{
    private const char Delimiter = '|'; 
    public override AppVersionReference Read(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options)
    {
        // The string is taken as non-null, and a part that is not a guid makes Guid.Parse throw a
        // FormatException.
        var split = reader.GetString()!
            .Split(Delimiter);
        if (split.Length == 1)
        {
            // "old" key
            return new AppVersionReference(
                new AppId(Guid.Parse(split[0])),
                new AppVersion(Guid.Empty));
        }
        
        return new AppVersionReference(
            new AppId(Guid.Parse(split[0])),
            new AppVersion(Guid.Parse(split[1])));
    }

    public override void Write(
        Utf8JsonWriter writer,
        AppVersionReference appVersionReference,
        JsonSerializerOptions options)
    {
        writer.WriteStringValue(BuildKey(appVersionReference));
    }

    public override void WriteAsPropertyName(
        Utf8JsonWriter writer,
        AppVersionReference appVersionReference,
        JsonSerializerOptions options)
    {
        writer.WritePropertyName(BuildKey(appVersionReference));
    }

    public override AppVersionReference ReadAsPropertyName(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options)
    {
        // Property names use the same format as values, so reading them reuses Read.
        return Read(ref reader, typeToConvert, options);
    }

    private static string BuildKey(AppVersionReference appVersionReference)
    {
        // Guids use the default hyphenated format, which never contains the delimiter, so app id A
        // and version B give "A|B".
        return string.Join(Delimiter, [
            appVersionReference.AppId.Value.ToString(), 
            appVersionReference.AppVersion.Value.ToString()
        ]);
    }
}
