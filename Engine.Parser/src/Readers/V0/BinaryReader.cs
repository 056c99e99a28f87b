/*
 * Parses a binary reference object, a reference property followed by an expiresAt property,
 * starting on the object's StartObject token and leaving the reader on its EndObject, so the
 * caller makes the advance past it. The reference must be a non-empty string. A null or empty
 * expiresAt gives a null expiry, and any other text must parse as a DateTimeOffset.
 */
using System.IO;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Engine.Parser.Readers.V0;

internal class BinaryReader : IBinaryReader
{
    private readonly JsonTextReader _reader;

    private BinaryReader(JsonTextReader reader)
    {
        _reader = reader;
    }

    public static BinaryReader Create(JsonTextReader reader) => new(reader);

    public BinaryReference Read()
    {
        if (_reader.TokenType != JsonToken.StartObject) throw new InvalidDataException("Expected a JSON object");
        _reader.Read();
        _reader.ValidateTypeAndValue(JsonToken.PropertyName, "reference", "Expected a Reference");
        _reader.Read();
        var referenceId = _reader.Value as string;

        if (string.IsNullOrEmpty(referenceId))
            throw new InvalidDataException("reference is invalid as it is null or empty");

        _reader.Read();
        _reader.ValidateTypeAndValue(JsonToken.PropertyName, "expiresAt", "Expected a ExpiresAt");
        // Read as a string, as V1 reads it, so a timestamp keeps its zone instead of becoming a
        // local date value.
        var expiresAtValue = _reader.ReadAsString();

        if (!string.IsNullOrEmpty(expiresAtValue) && !DateTimeOffset.TryParse(expiresAtValue, out _))
            throw new InvalidDataException("expiresAt is invalid DateTimeOffset");

        _reader.Read();
        _reader.ValidateType(JsonToken.EndObject, $"Expected end of an object, found: {_reader.TokenType}");

        // The expiry text is parsed a second time here, and the TryParse check above means this
        // Parse does not fail.
        return !string.IsNullOrEmpty(expiresAtValue) ? new BinaryReference(referenceId, DateTimeOffset.Parse(expiresAtValue)) : new BinaryReference(referenceId, null);
    }
}
