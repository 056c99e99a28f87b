/*
 * Works like the record reader but for arrays of {type, value} objects. Each value is converted
 * eagerly through readValue and stored in document order, and Read returns that buffered list.
 */
using Engine.Parser.Converters;
using System.Text.Json;
namespace Engine.Parser.Readers.Stj;

internal class SequenceReaderStj<T> : ISyncSequenceReader<T>
{
    private readonly List<T> _items;

    private SequenceReaderStj(List<T> items)
    {
        _items = items;
    }

    public IEnumerable<T> Read()
    {
        return _items;
    }

    public static SequenceReaderStj<T>? Create(ref Utf8JsonReader reader,
        ISyncDataReaderConverter<T> converter,
        ReadValue<T> readValue)
    {
        // Null input returns no reader and does not advance, so the caller still has to read past
        // the null token.
        if (reader.TokenType == JsonTokenType.Null)
        {
            return null;
        }

        reader.ValidateType(JsonTokenType.StartArray);

        reader.Read();

        var items = new List<T>();

        while (reader.TokenType != JsonTokenType.EndArray)
        {
            reader.ValidateType(JsonTokenType.StartObject);

            reader.Read();
            reader.ValidateTypeAndValue(JsonTokenType.PropertyName, Utf8PropertyNames.Type,
                $"Expected a 'type' property");

            reader.Read();
            var type = FieldTypeConverter.GetFieldType(ref reader);

            reader.Read();
            reader.ValidateTypeAndValue(JsonTokenType.PropertyName, Utf8PropertyNames.Value,
                $"Expected a 'value' property");


            // Sequence elements have no name, so an empty string is passed wherever the converter
            // expects a variable name.
            var value = readValue(ref reader, "", type, converter);

            items.Add(value);

            reader.ValidateType(JsonTokenType.EndObject);

            reader.Read();
        }

        return new SequenceReaderStj<T>(items);
    }
}
