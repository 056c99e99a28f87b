/*
 * Parses a JSON array of variable entries into name/value pairs and hands the whole list to the
 * dictionary converter. Each entry is an object whose name, type and value properties must appear
 * in that order. Every value goes through ReadValueAsync, which picks a reader by the declared
 * type. Each of these readers moves onto the value token, passes it to the reader converter and
 * then advances past it. Tables, sequences and records receive ReadValueAsync as a delegate, so
 * nested values recurse through the same dispatch and share one reader position.
 */
using System.Runtime.CompilerServices;
using Engine.Parser.Converters;
using Engine.Parser.Converters.V0;
using Newtonsoft.Json;

namespace Engine.Parser.Readers.V0;

internal class DictionaryReader<TDictionary, TData> : IReader<TDictionary>
{
    private readonly IDataDictionaryConverter<TDictionary, TData> _converters;
    private readonly IDataReaderConverter<TData> _readerConverter;
    
    public DictionaryReader(IDataDictionaryConverter<TDictionary, TData> converters, IDataReaderConverter<TData> readerConverter)
    {
        _converters = converters;
        _readerConverter = readerConverter;
    }

    public async Task<TDictionary> ReadAsync(JsonTextReader reader, CancellationToken cancellation = default)
    {
        // Pairs are kept in the order they appear; repeated names are not checked here and are
        // left to the dictionary converter.
        var variables = new List<(string, TData)>();

        await reader.ReadAsync(cancellation);
        reader.ValidateType(JsonToken.StartArray, $"Expected start of an array, found: {reader.TokenType}");

        // After this read the loop sees either the first entry's StartObject or, for an empty
        // array, EndArray straight away.
        await reader.ReadAsync(cancellation);
        while (reader.TokenType == JsonToken.StartObject)
        {
           await ReadContentAsync(reader, variables);
        }
        
        reader.ValidateType(JsonToken.EndArray, $"Expected end of an array, found: {reader.TokenType}");
        
        return _converters.Convert(variables);
    }

    private async Task ReadContentAsync(JsonTextReader reader, List<(string, TData)> variables)
    {
        // Moves from the entry's StartObject onto its first property, which must be "name".
        await reader.ReadAsync();

        reader.ValidateTypeAndValue(JsonToken.PropertyName, "name", $"Expected a name, found: {reader.Value}");
        await reader.ReadAsync();
        // A JSON null and an empty string both end up empty here and are rejected below.
        var variableName = reader.Value?.ToString() ?? string.Empty;
        if (string.IsNullOrEmpty(variableName))
        {
            throw new InvalidDataException("Invalid variable name, it cannot be empty or null");    
        }

        await reader.ReadAsync();

        reader.ValidateTypeAndValue(JsonToken.PropertyName, "type", $"Expected a type, found: {reader.Value}");
        await reader.ReadAsync();
        var type = FieldTypeConverter.GetFieldType(reader.Value as string);

        await reader.ReadAsync();
        
        reader.ValidateTypeAndValue(JsonToken.PropertyName, "value", $"Expected a value, found: {reader.Value}");
        
        // The reader sits on the "value" property name; each type reader starts by stepping onto
        // the value itself.
        var output = await ReadValueAsync(variableName, type, reader);
        variables.Add((variableName, output));

        // Moves past the entry's closing token, so the loop in ReadAsync next sees another
        // StartObject or the EndArray.
        await reader.ReadAsync();

        // For a non-null table, two further EndObject tokens are expected and consumed here; a
        // null table returned default and skips this.
        if(type == FieldType.Table && output is not null)
        {
            reader.ValidateType(JsonToken.EndObject, $"Expected end of an object, found: {reader.TokenType}");
            await reader.ReadAsync();
            reader.ValidateType(JsonToken.EndObject, $"Expected end of an object, found: {reader.TokenType}");
            await reader.ReadAsync();
        }
    }

    private async ValueTask<TData> ReadValueAsync(string variableName, FieldType type, JsonTextReader reader)
    {
         return type switch
        {
            FieldType.Null => ReadNull(variableName, reader),
            FieldType.Table => await ReadTableAsync(variableName, reader),
            FieldType.String => ReadString(variableName, reader),
            FieldType.Numeric => ReadNumber(variableName, reader),
            FieldType.Boolean => ReadBool(variableName, reader),
            FieldType.DateTime => ReadDateTime(variableName, reader),
            FieldType.Binary => ReadBinary(variableName, reader),
            FieldType.Sequence => await ReadSequence(variableName, reader),
            FieldType.Record => await ReadRecordAsync(variableName, reader),
            _ => throw new InvalidDataException("Unknown data type: " + type)
        };
    }

    private async ValueTask<TData> ReadSequence(string variableName, JsonTextReader reader)
    {
        // Steps onto the sequence's opening token before the SequenceReader takes over.
        await reader.ReadAsync();

        var data = await _readerConverter.ConvertSequenceAsync(variableName, SequenceReader<TData>.Create(reader, ReadValueAsync));

        await reader.ReadAsync();
        
        return data;
    }
    
    private TData ReadBinary(string name, JsonTextReader reader)
    {
        // Binary values come in three forms: JSON null yields default, a scalar is passed on as
        // its string form, and an object is streamed.
        reader.Read();
        if (reader.TokenType == JsonToken.Null)
        {
            reader.Read();
            return default;
        }

        TData data;
        if (reader.TokenType != JsonToken.StartObject)
        {
            data = _readerConverter.ConvertBinary(name, reader.Value?.ToString());
        }
        else
        {
            // The BinaryReader works on the same JsonTextReader, so the final Read below continues
            // from wherever it stopped.
            data = _readerConverter.ConvertBinary(name, (IBinaryReader)BinaryReader.Create(reader));
        }
        
        reader.Read();
        
        return data;
    }

    private async ValueTask<TData> ReadTableAsync(string name, JsonTextReader reader)
    {
        await reader.ReadAsync();

        if (reader.TokenType == JsonToken.Null)
        {
            await reader.ReadAsync();
            return default;    
        }

        // Unlike sequences and records, no read follows the conversion; ReadContentAsync consumes
        // the table's closing tokens instead.
        return await _readerConverter.ConvertTableAsync(name, TableReader<TData>.Create(reader, ReadValueAsync));
    }

    private TData ReadNull(string name, JsonReader reader)
    {
        reader.Read();

        var data = _readerConverter.ConvertNull(name);

        reader.Read();
        
        return data;
    }

    private TData ReadString(string name, JsonReader reader)
    {
        reader.Read();

        var data = _readerConverter.ConvertString(name, reader.Value?.ToString());

        reader.Read();
        
        return data;
    }

    private TData ReadNumber(string name, JsonReader reader)
    {
        reader.Read();

        // A null token passes null; otherwise the token value is widened to decimal, e.g. an
        // integer token 42 becomes 42m.
        var data = _readerConverter.ConvertNumber(name, reader.Value == null ? null : Convert.ToDecimal(reader.Value));

        reader.Read();
        
        return data;
    }
    
    private TData ReadBool(string name, JsonReader reader)
    {
        reader.Read();

        var data = _readerConverter.ConvertBoolean(name, reader.Value == null ? null : Convert.ToBoolean(reader.Value));

        reader.Read();
        
        return data;
    }
    
    private TData ReadDateTime(string name, JsonReader reader)
    {
        reader.Read();

        // Convert.ToDateTime accepts the token whether it was already parsed as a DateTime or left
        // as a string.
        var data = _readerConverter.ConvertDateTime(name, reader.Value == null ? null : Convert.ToDateTime(reader.Value));

        reader.Read();
        
        return data;
    }

    private async ValueTask<TData> ReadRecordAsync(string name, JsonTextReader reader)
    {
        await reader.ReadAsync();
        if(reader.TokenType == JsonToken.Null)
        {
            await reader.ReadAsync();
            return default; 
        }

        // Record fields are read through the same reader and ReadValueAsync; the read after
        // conversion moves past the record's end.
        var recordReader = new RecordReader<TData>(reader, ReadValueAsync);
        var data = await _readerConverter.ConvertRecordAsync(name, recordReader);

        await reader.ReadAsync();
        
        return data;
    }
}
