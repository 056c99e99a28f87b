/*
 * Reads a JSON array of variable objects, each with name, type and value properties in that order,
 * into a list of name and value pairs that the dictionary converter turns into the result.
 * ReadAsync makes the first advance onto the array itself. ReadValueAsync picks a reader by field
 * type. The null, string, number, boolean and date-time readers end with an advance onto the
 * variable's closing EndObject, so ReadContentAsync's final advance lands on the next variable or
 * the array end. Sequence, table and record values go to nested readers that get ReadValueAsync as
 * the callback for their inner values.
 */
using System.IO;
using Engine.Parser.Converters;
using Engine.Parser.Converters.V0;
using Engine.Parser.Readers.V0;
using Newtonsoft.Json;

namespace Engine.Parser.Readers.V1;

internal class DictionaryReaderV1<TDictionary, TData> : IReader<TDictionary>
{
    private readonly IDataDictionaryConverter<TDictionary, TData> _converters;
    private readonly IDataReaderConverter<TData> _readerConverter;

    public DictionaryReaderV1(IDataDictionaryConverter<TDictionary, TData> converters, IDataReaderConverter<TData> readerConverter)
    {
        _converters = converters;
        _readerConverter = readerConverter;
    }

    public async Task<TDictionary> ReadAsync(JsonTextReader reader, CancellationToken cancellation = default)
    {
        var variables = new List<(string, TData)>();
        await reader.ReadAsync(cancellation);
        reader.ValidateType(JsonToken.StartArray, $"Expected start of an array, found: {reader.TokenType}");
        await reader.ReadAsync(cancellation);

        // The loop stops on the first token that is not an object start, and any such token other
        // than the array end fails the check below. An empty array gives the converter an empty
        // list.
        while (reader.TokenType == JsonToken.StartObject)
            await ReadContentAsync(reader, variables);

        reader.ValidateType(JsonToken.EndArray, $"Expected end of an array, found: {reader.TokenType}");

        return _converters.Convert(variables);
    }

    private async Task ReadContentAsync(JsonTextReader reader, List<(string, TData)> variables)
    {
        // Steps from the variable's StartObject onto its first property, which must be name.
        await reader.ReadAsync();
        reader.ValidateTypeAndValue(JsonToken.PropertyName, "name", $"Expected a name, found: {reader.Value}");
        await reader.ReadAsync();
        var variableName = reader.Value?.ToString();

        if (string.IsNullOrEmpty(variableName))
            throw new InvalidDataException("Invalid variable name, it cannot be empty or null");

        await reader.ReadAsync();
        reader.ValidateTypeAndValue(JsonToken.PropertyName, "type", $"Expected a type, found: {reader.Value}");
        await reader.ReadAsync();
        var type = FieldTypeConverter.GetFieldType(reader.Value as string);
        await reader.ReadAsync();
        reader.ValidateTypeAndValue(JsonToken.PropertyName, "value", $"Expected a value, found: {reader.Value}");
        // The reader is still on the value property name, and each value reader makes its own
        // first advance because some read the token as a string or boolean.
        var output = await ReadValueAsync(variableName, type, reader);
        variables.Add((variableName, output));
        await reader.ReadAsync();
        // A non-null table leaves the reader on its rows' EndArray, so the advance above reaches
        // the table's EndObject, and two more checks and advances close the table and then the
        // variable object. A null table has already been stepped past by ReadTableAsync, and this
        // branch relies on its default output to skip these steps.
        if (type == FieldType.Table && output is not null)
        {
            reader.ValidateType(JsonToken.EndObject, $"Expected end of an object, found: {reader.TokenType}");
            await reader.ReadAsync();
            reader.ValidateType(JsonToken.EndObject, $"Expected end of an object, found: {reader.TokenType}");
            await reader.ReadAsync();
        }
    }

    private async ValueTask<TData> ReadValueAsync(string variableName, FieldType type, JsonTextReader reader)
        => type switch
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

    private async ValueTask<TData> ReadSequence(string variableName, JsonTextReader reader)
    {
        // Steps from the value property name onto the sequence's first token before the sequence
        // reader takes over.
        await reader.ReadAsync();

        var data = await _readerConverter.ConvertSequenceAsync(variableName, SequenceReader<TData>.Create(reader, ReadValueAsync));

        await reader.ReadAsync();
        return data;
    }

    private TData ReadBinary(string name, JsonTextReader reader)
    {
        reader.Read();

        // A null binary gives the default value without calling the converter, and the extra
        // advance puts the reader on the variable's EndObject, as on the non-null path.
        if (reader.TokenType == JsonToken.Null)
        {
            // end of value
            reader.Read();
            return default!;
        }

        // An object token is parsed as a binary reference by BinaryReaderV1. For any other token
        // its text is passed on as is, and a missing value passes null.
        var output = reader.TokenType == JsonToken.StartObject
            ? _readerConverter.ConvertBinary(name, BinaryReaderV1<TData>.Create(reader))
            : _readerConverter.ConvertBinary(name, reader.Value?.ToString());

        reader.Read();
        return output;
    }

    private async ValueTask<TData> ReadTableAsync(string name, JsonTextReader reader)
    {
        await reader.ReadAsync();

        // A null table returns default after advancing onto the variable's EndObject, which makes
        // ReadContentAsync skip its table-closing checks.
        if (reader.TokenType == JsonToken.Null)
        {
            await reader.ReadAsync();
            return default!;
        }

        return await _readerConverter.ConvertTableAsync(name, TableReaderV1<TData>.Create(reader, ReadValueAsync));
    }

    private TData ReadNull(string name, JsonReader reader)
    {
        reader.Read();
        var output = _readerConverter.ConvertNull(name);
        reader.Read();
        return output;
    }

    private TData ReadString(string name, JsonReader reader)
    {
        var value = reader.ReadAsString();
        var output = _readerConverter.ConvertString(name, value);
        reader.Read();
        return output;
    }

    private TData ReadNumber(string name, JsonReader reader)
    {
        var value = reader.ReadAsString();
        // ReadAsString keeps the number's text, and that text is parsed with the invariant
        // culture, so "2.50" gives 2.50 under any current culture. A JSON null gives a null
        // number, and text that is not a plain decimal throws FormatException.
        decimal? number = value is null ? null : decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        var output = _readerConverter.ConvertNumber(name, number);
        reader.Read();
        return output;
    }

    private TData ReadBool(string name, JsonReader reader)
    {
        // ReadAsBoolean returns null for a JSON null, and that null is passed on as a null
        // boolean.
        bool? value = reader.ReadAsBoolean();
        var output = _readerConverter.ConvertBoolean(name, value);
        reader.Read();
        return output;
    }

    private TData ReadDateTime(string name, JsonReader reader)
    {
        var value = reader.ReadAsString();

        var output = _readerConverter.ConvertDateTimeOffset(name, value.ReadNullableDateTimeOffset());
        reader.Read();
        return output;
    }

    private async ValueTask<TData> ReadRecordAsync(string name, JsonTextReader reader)
    {
        await reader.ReadAsync();

        // A null record returns default without calling the converter.
        if (reader.TokenType == JsonToken.Null)
        {
            await reader.ReadAsync();
            return default!;
        }

        var recordReader = new RecordReader<TData>(reader, ReadValueAsync);
        var output = await _readerConverter.ConvertRecordAsync(name, recordReader);
        await reader.ReadAsync();
        return output;
    }
}
