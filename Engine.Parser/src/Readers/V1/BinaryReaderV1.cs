/*
 * Parses a binary reference object from a Newtonsoft reader in a fixed order. The reader must
 * start on the opening brace, then see a reference property holding a non-empty string, then an
 * expiresAt property, then the closing brace.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace Engine.Parser.Readers.V1;

internal class BinaryReaderV1<T> : IBinaryReader
{
    private readonly JsonTextReader _reader;

    private BinaryReaderV1(JsonTextReader reader)
    {
        _reader = reader;
    }

    public static BinaryReaderV1<T> Create(JsonTextReader reader)
    {
        return new BinaryReaderV1<T>(reader);
    }

    public BinaryReference Read()
    {
        // BinaryReference is an object
        if (_reader.TokenType != JsonToken.StartObject)
        {
            throw new InvalidDataException("Expected a JSON object");
        }

        _reader.Read();

        _reader.ValidateTypeAndValue(JsonToken.PropertyName, "reference", "Expected a Reference");
        _reader.Read();

        // A non-string value yields null here and is rejected as empty.
        var reference = _reader.Value as string;
        if(string.IsNullOrEmpty(reference))
        {
            throw new InvalidDataException("reference is invalid as it is null or empty");
        }
        
        _reader.Read();

        _reader.ValidateTypeAndValue(JsonToken.PropertyName, "expiresAt", "Expected a ExpiresAt");

        // Read the ExpiresAt as a string, don't try to read it as a DateTimeOffset otherwise it will be processed using the DateTime convention
        var s = _reader.ReadAsString();

        // Leaves the reader on the EndObject token; the caller must advance past it.
        _reader.Read();

        _reader.ValidateType(JsonToken.EndObject, $"Expected end of an object, found: {_reader.TokenType}");

        // An empty or null expiresAt, which is what JsonDataWriterV1 emits for a missing expiry,
        // gives a reference with no expiry.
        return string.IsNullOrEmpty(s)
            ? new BinaryReference(reference)
            : new BinaryReference(reference, ReaderExtensions.ReadNullableDateTimeOffset(s));
    }
}
