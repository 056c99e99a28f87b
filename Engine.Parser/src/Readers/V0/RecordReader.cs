/*
 * Streams name/value pairs from a JSON array of objects whose properties must appear as "name",
 * "type" and "value", in that order. ReadAsync walks the array, and ReadContentAsync checks each
 * object, converts the type text through FieldTypeConverter, and hands the shared JsonTextReader
 * to the injected callback while it sits on the "value" property name. Every step expects the
 * token that the previous step left current.
 */
using System.Text.Json;
using Engine.Parser.Converters;
using Newtonsoft.Json;

namespace Engine.Parser.Readers.V0;

internal class RecordReader<T> : IRecordReader<T>
{
    private readonly JsonTextReader _reader;

    /// <summary>
    /// The callback must leave the reader on the object's closing brace, because ReadContentAsync
    /// checks for EndObject as soon as it returns.
    /// </summary>
    private readonly Func<string, FieldType, JsonTextReader, ValueTask<T>> _readValueAsync;

    public RecordReader(JsonTextReader reader, Func<string, FieldType, JsonTextReader, ValueTask<T>> readValueAsync)
    {
        _reader = reader;
        _readValueAsync = readValueAsync;
    }
    
    /// <summary>
    /// The reader must already sit on the array's opening token, since nothing is read before the
    /// check. Records are produced lazily, so a malformed element throws only when enumeration
    /// reaches it.
    /// </summary>
    public async IAsyncEnumerable<KeyValuePair<string, T>> ReadAsync()
    {
        //Start the array
        if (_reader.TokenType != JsonToken.StartArray)
        {
            throw new InvalidDataException($"Expected an array start, found: {_reader.TokenType}");
        }

        await _reader.ReadAsync();
        
        // Each pass consumes one object and steps past its end, and an empty array yields nothing.
        while (_reader.TokenType != JsonToken.EndArray)
        {
            await foreach (var record in ReadContentAsync())
            {
                yield return record;
            }
        }

        //End the array
        if (_reader.TokenType != JsonToken.EndArray)
        {
            throw new InvalidDataException($"Expected an array end, found: {_reader.TokenType}");
        }
    }

    private async IAsyncEnumerable<KeyValuePair<string, T>> ReadContentAsync()
    {
        //Start the structure
        if (_reader.TokenType != JsonToken.StartObject)
        {
            throw new InvalidDataException($"Expected an object start, found: {_reader.TokenType}");
        }
        
        await _reader.ReadAsync();
        
        //Read attributes
        
        //# name
        if (_reader.TokenType != JsonToken.PropertyName || _reader.Value as string != "name")
        {
            throw new InvalidDataException($"Expected a name, found: {_reader.Value}");
        }
        
        await _reader.ReadAsync();
        var name = _reader.Value?.ToString();
        
        if (string.IsNullOrEmpty(name))
        {
            throw new InvalidDataException("Invalid variable name, it cannot be empty or null");
        }
        
        await _reader.ReadAsync();
        
        if (_reader.TokenType != JsonToken.PropertyName || _reader.Value as string != "type")
        {
            throw new InvalidDataException($"Expected a type, found: {_reader.Value}");
        }
        
        await _reader.ReadAsync();

        var type = FieldTypeConverter.GetFieldType(_reader.Value as string);
        
        await _reader.ReadAsync();
        
        //Read the value
        
        //# value
        if (_reader.TokenType != JsonToken.PropertyName || _reader.Value as string != "value")
        {
            throw new InvalidDataException($"Expected a value, found: {_reader.Value}");
        }
        
        var value = await _readValueAsync(name, type, _reader);
        
        // The record is yielded before the end-of-object check, so a consumer sees it even if the
        // object then turns out to be malformed.
        yield return new KeyValuePair<string, T>(name, value);
        
        //End the structure
        if (_reader.TokenType != JsonToken.EndObject)
        {
            throw new InvalidDataException($"Expected an object end, found: {_reader.TokenType}");
        }
        
        // Leaves the next element or EndArray current for the loop in ReadAsync.
        await _reader.ReadAsync();
    }
}
