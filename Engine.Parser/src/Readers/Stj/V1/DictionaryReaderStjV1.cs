/*
 * Decodes UTF-8 JSON shaped as a top-level array of {name, type, value} variables into a
 * dictionary type. ReadCore walks the array, ReadContent parses one variable, and ReadValue
 * dispatches on the declared field type to a per-type method that passes the raw value to the
 * reader converter. Nested records, sequences and tables are parsed by separate readers that
 * receive ReadValue as a delegate, so nested values go through the same dispatch recursively. The
 * collected pairs reach the dictionary converter only after the whole array has been read.
 */
using Engine.Parser.Converters;
using Engine.Parser.Converters.V0;
using System.Buffers;
using System.Text.Json;
namespace Engine.Parser.Readers.Stj.V1;

using Readers.V0;

internal class DictionaryReaderStjV1<TDictionary, TData> : IUtf8Reader<TDictionary>
{
    private readonly IDataDictionaryConverter<TDictionary, TData> _converters;
    private readonly ISyncDataReaderConverter<TData> _readerConverter;

    public DictionaryReaderStjV1(IDataDictionaryConverter<TDictionary, TData> converters,
        ISyncDataReaderConverter<TData> readerConverter)
    {
        _converters = converters;
        _readerConverter = readerConverter;
    }

    public TDictionary Read(ReadOnlySpan<byte> utf8Json)
    {
        var reader = new Utf8JsonReader(utf8Json);
        return ReadCore(ref reader);
    }

    public TDictionary Read(ReadOnlySequence<byte> utf8Json)
    {
        // isFinalBlock is true and the state is fresh, so the sequence must hold the complete
        // document. A truncated one fails instead of waiting for more data.
        var reader = new Utf8JsonReader(utf8Json, true, new());
        return ReadCore(ref reader);
    }

    private TDictionary ReadCore(ref Utf8JsonReader reader)
    {
        var variablePairs = new List<(string, TData)>();

        // A new reader sits before the first token, so this first Read is needed to reach the
        // opening bracket.
        reader.Read();
        reader.ValidateType(JsonTokenType.StartArray);

        reader.Read();
        // Each ReadContent call ends on the token after its object, which is either the next
        // object or the closing bracket that ends this loop. An empty array gives an empty list.
        while (reader.TokenType == JsonTokenType.StartObject)
        {
            ReadContent(ref reader, variablePairs);
        }

        reader.ValidateType(JsonTokenType.EndArray);

        // Pairs are passed in document order, and duplicate names are not merged here.
        return _converters.Convert(variablePairs);
    }

    private void ReadContent(ref Utf8JsonReader reader,
        List<(string, TData)> variables)
    {
        reader.Read();
        reader.ValidateTypeAndValue(JsonTokenType.PropertyName, Utf8PropertyNames.Name,
            $"Expected a 'name' property");

        reader.Read();
        var name = reader.GetString();

        if (string.IsNullOrEmpty(name))
        {
            throw new InvalidDataException("Invalid variable name, it cannot be empty or null");
        }

        reader.Read();
        reader.ValidateTypeAndValue(JsonTokenType.PropertyName, Utf8PropertyNames.Type,
            $"Expected a 'type' property");

        reader.Read();
        var type = FieldTypeConverter.GetFieldType(ref reader);

        reader.Read();
        reader.ValidateTypeAndValue(JsonTokenType.PropertyName, Utf8PropertyNames.Value,
            $"Expected a 'value' property");

        // Each per-type method starts on the 'value' property name, reads the value and stops on
        // the token after it, expected to be this object's closing brace. The Read below steps
        // over that brace.
        var value = ReadValue(ref reader, name, type, _readerConverter);
        variables.Add((name, value));

        reader.Read();
    }

    /// <summary>
    /// Also passed as the ReadValue delegate to the record, sequence and table readers, so nested
    /// values follow the same start and stop positions.
    /// </summary>
    internal static TData ReadValue(ref Utf8JsonReader reader, string variableName, FieldType type,
        ISyncDataReaderConverter<TData> converter)
    {
        return type switch
        {
            FieldType.Null => ReadNull(ref reader, variableName, converter),
            FieldType.Table => ReadTable(ref reader, variableName, converter),
            FieldType.String => ReadString(ref reader, variableName, converter),
            FieldType.Numeric => ReadNumber(ref reader, variableName, converter),
            FieldType.Boolean => ReadBool(ref reader, variableName, converter),
            FieldType.DateTime => ReadDateTime(ref reader, variableName, converter),
            FieldType.Binary => ReadBinary(ref reader, variableName, converter),
            FieldType.Sequence => ReadSequence(ref reader, variableName, converter),
            FieldType.Record => ReadRecord(ref reader, variableName, converter),
            _ => throw new InvalidDataException("Unknown data type: " + type)
        };
    }

    private static TData? ReadSequence(ref Utf8JsonReader reader, string name,
        ISyncDataReaderConverter<TData> converter)
    {
        reader.Read();
        var sequence = SequenceReaderStj<TData>.Create(ref reader, converter, ReadValue);
        // A null sequence skips the converter and yields default. Create leaves the reader on the
        // null or on the closing bracket, and the Read below moves past either.
        var value = sequence is null ? default : converter.ConvertSequence(name, sequence);

        reader.Read();
        return value;
    }

    private static TData ReadBinary(ref Utf8JsonReader reader, string name,
        ISyncDataReaderConverter<TData> converter)
    {
        reader.Read();

        if (reader.TokenType == JsonTokenType.Null)
        {
            reader.Read();
            return default;
        }

        // An object is parsed as a structured binary reference, which BinaryReaderStjV1 leaves on
        // its closing brace. Any other token is passed to the converter as its string.
        var value = reader.TokenType == JsonTokenType.StartObject
            ? converter.ConvertBinary(name,
                BinaryReaderStjV1.Create(ref reader))
            : converter.ConvertBinary(name, reader.GetString());

        reader.Read();
        return value;
    }

    private static TData ReadTable(ref Utf8JsonReader reader, string name,
        ISyncDataReaderConverter<TData> converter)
    {
        reader.Read();
        if (reader.TokenType == JsonTokenType.Null)
        {
            reader.Read();
            return default;
        }

        var value = converter.ConvertTable(name,
            TableReaderStjV1<TData>.Create(ref reader, converter, ReadValue));

        reader.Read();
        reader.ValidateType(JsonTokenType.EndObject);
        reader.Read();
        reader.ValidateType(JsonTokenType.EndObject);
        return value;
    }

    private static TData? ReadNull(ref Utf8JsonReader reader, string name,
        ISyncDataReaderConverter<TData> converter)
    {
        reader.Read();
        var value = converter.ConvertNull(name);
        reader.Read();

        return value;
    }

    private static TData? ReadString(ref Utf8JsonReader reader, string name,
        ISyncDataReaderConverter<TData> converter)
    {
        reader.Read();
        var value = converter.ConvertString(name,
            reader.TokenType == JsonTokenType.Null ? null : reader.GetString());
        reader.Read();

        return value;
    }

    private static TData? ReadNumber(ref Utf8JsonReader reader, string name,
        ISyncDataReaderConverter<TData> converter)
    {
        reader.Read();
        // GetDecimal throws if the token is not a number or does not fit a decimal.
        var value = converter.ConvertNumber(name,
            reader.TokenType == JsonTokenType.Null ? (decimal?)null : reader.GetDecimal());

        reader.Read();

        return value;
    }

    private static TData? ReadBool(ref Utf8JsonReader reader, string name,
        ISyncDataReaderConverter<TData> converter)
    {
        reader.Read();
        var value = converter.ConvertBoolean(name,
            reader.TokenType == JsonTokenType.Null ? (bool?)null : reader.GetBoolean());

        reader.Read();
        return value;
    }

    private static TData? ReadDateTime(ref Utf8JsonReader reader, string name,
        ISyncDataReaderConverter<TData> converter)
    {
        reader.Read();

        // The string, or null for a JSON null, is parsed by the ReadNullableDateTimeOffset
        // extension before conversion.
        var swagger = reader.TokenType == JsonTokenType.Null ? null : reader.GetString();

        var value = converter.ConvertDateTimeOffset(name, swagger.ReadNullableDateTimeOffset());

        reader.Read();

        return value;
    }

    private static TData? ReadRecord(ref Utf8JsonReader reader, string name,
        ISyncDataReaderConverter<TData> converter)
    {
        reader.Read();
        if (reader.TokenType == JsonTokenType.Null)
        {
            reader.Read();
            return default;
        }

        // Create leaves the reader on the record's closing bracket, and the Read below moves to
        // the token after it.
        var record = RecordReaderStj<TData>.Create(ref reader, converter, ReadValue);

        if (record is null)
        {
            return default;
        }

        var value = converter.ConvertRecord(name, record);

        reader.Read();
        return value;
    }
}
