/*
 * Streams a JSON array of objects as an async sequence of T, where each object must have a "type"
 * property followed by a "value" property. ReadAsync expects the shared reader to be positioned on
 * the array start or on a null token. Each entry's type string is mapped to a FieldType, and the
 * supplied callback reads the value from that same reader.
 */
using Engine.Parser.Converters;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using JReader = Newtonsoft.Json.JsonTextReader;
using JToken = Newtonsoft.Json.JsonToken;

namespace Engine.Parser.Readers.V0;

internal class SequenceReader<T> : ISequenceReader<T>
{
    private readonly JReader _reader;
    private readonly System.Func<FieldType, JReader, ValueTask<T>> _readValueAsync;
    public SequenceReader(JReader reader, System.Func<string, FieldType, JReader, ValueTask<T>> readValueAsync)
    {
        _reader = reader;
        // Adapts the three-argument callback by always passing an empty string as its first
        // argument.
        _readValueAsync = async (FieldType type, JReader jsonReader) => await readValueAsync(string.Empty, type, jsonReader);
    }

    /// <summary>
    /// A null token gives a null sequence rather than an empty one. Otherwise the array-start check
    /// is deferred until the sequence is enumerated.
    /// </summary>
    public IAsyncEnumerable<T>? ReadAsync()
        => _reader.TokenType == JToken.Null ? default : ReadSequence();

    private async IAsyncEnumerable<T> ReadSequence()
    {
        if (_reader.TokenType != JToken.StartArray)
        {
            throw new InvalidDataException($"Expected an array start, found: {_reader.TokenType}");
        }

        await _reader.ReadAsync();

        // Each pass consumes exactly one object and leaves the reader on the following token, so
        // the loop stops at EndArray without consuming it.
        while (_reader.TokenType != JToken.EndArray)
        {
            await foreach (T entity in ReadContentAsync())
                yield return entity;
        }

        if (_reader.TokenType != JToken.EndArray)
        {
            throw new InvalidDataException($"Expected an array end, found: {_reader.TokenType}");
        }
    }

    private async IAsyncEnumerable<T> ReadContentAsync()
    {
        if (_reader.TokenType != JToken.StartObject)
        {
            throw new InvalidDataException($"Expected an object start, found: {_reader.TokenType}");
        }

        await _reader.ReadAsync();
        // Property order is fixed: input with "value" before "type" throws.
        if (_reader.TokenType != JToken.PropertyName || _reader.Value is not string type || type != "type")
        {
            throw new InvalidDataException($"Expected a type, found: {_reader.Value}");
        }

        await _reader.ReadAsync();
        // Advances to the token holding the type name.
        var fieldType = FieldTypeConverter.GetFieldType(_reader.Value as string);

        await _reader.ReadAsync();
        if (_reader.TokenType != JToken.PropertyName || _reader.Value is not string valueName || valueName != "value")
        {
            throw new InvalidDataException($"Expected a value, found: {_reader.Value}");
        }

        // The callback starts on the "value" property-name token and must leave the reader on the
        // object's EndObject, or the next check throws.
        var entity = await _readValueAsync(fieldType, _reader);
        yield return entity;

        if (_reader.TokenType != JToken.EndObject)
        {
            throw new InvalidDataException($"Expected an object end, found: {_reader.TokenType}");
        }

        // Moves to the next object's start or to the array's EndArray.
        await _reader.ReadAsync();
    }

    public static SequenceReader<T> Create(JReader reader, System.Func<string, FieldType, JReader, ValueTask<T>> func)
        => new(reader, func);
}
