/*
 * Parses a binary reference object of the form {Reference, ExpiresAt}, with the properties in that
 * fixed order, into a BinaryReference with an optional expiry, which Read hands back.
 */
using System.Text.Json;
namespace Engine.Parser.Readers.Stj.V1;

internal class BinaryReaderStjV1 : IBinaryReader
{
    private readonly BinaryReference _reference;

    private BinaryReaderStjV1(BinaryReference reference)
    {
        _reference = reference;
    }

    public BinaryReference Read()
    {
        return _reference;
    }

    public static BinaryReaderStjV1 Create(ref Utf8JsonReader reader)
    {
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new InvalidDataException("Expected a JSON object");
        }

        reader.Read();
        reader.ValidateTypeAndValue(JsonTokenType.PropertyName, Utf8PropertyNames.Reference, "Expected a Reference");

        reader.Read();
        var reference = reader.GetString();
        if (string.IsNullOrEmpty(reference))
        {
            throw new InvalidDataException("reference is invalid as it is null or empty");
        }

        reader.Read();
        reader.ValidateTypeAndValue(JsonTokenType.PropertyName, Utf8PropertyNames.ExpiresAt, "Expected a ExpiresAt");

        reader.Read();

        // ExpiresAt may be JSON null. An empty string is treated the same way below, giving a
        // reference with no expiry instead of being parsed.
        var swagger = reader.TokenType == JsonTokenType.Null ? null : reader.GetString();

        reader.Read();

        // The reader stays on the closing brace, and the caller advances past it.
        reader.ValidateType(JsonTokenType.EndObject);

        if (!string.IsNullOrEmpty(swagger))
        {
            return new BinaryReaderStjV1(new(reference, swagger.ReadNullableDateTimeOffset()));
        }
        return new BinaryReaderStjV1(new(reference, null));
    }
}
