/*
 * Buffers a JSON array of {name, type, value} objects into an in-memory list of name/value pairs,
 * converting each value through the supplied readValue delegate. Read then returns that list.
 * Create must be called with the reader on the array's own token. It consumes the whole array
 * before returning, so Read only replays finished results.
 */
using Engine.Parser.Converters;
using System.Text.Json;
namespace Engine.Parser.Readers.Stj;

internal class RecordReaderStj<T> : ISyncRecordReader<T>
{
    private readonly List<KeyValuePair<string, T>> _items;

    private RecordReaderStj(List<KeyValuePair<string, T>> items)
    {
        _items = items;
    }

    public IEnumerable<KeyValuePair<string, T>> Read()
    {
        return _items;
    }

    public static RecordReaderStj<T>? Create(ref Utf8JsonReader reader,
        ISyncDataReaderConverter<T> converter,
        ReadValue<T> readValue)
    {
        // A JSON null yields no reader and leaves the reader on the null token, so the caller must
        // step past it.
        if (reader.TokenType == JsonTokenType.Null)
        {
            return null;
        }

        reader.ValidateType(JsonTokenType.StartArray);

        reader.Read();

        var items = new List<KeyValuePair<string, T>>();

        while (reader.TokenType != JsonTokenType.EndArray)
        {
            reader.ValidateType(JsonTokenType.StartObject);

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


            // readValue starts on the 'value' property name and must stop on the token after the
            // value, because the next check requires that token to be this object's closing brace.
            var value = readValue(ref reader, name, type, converter);

            items.Add(new(name, value));

            reader.ValidateType(JsonTokenType.EndObject);

            reader.Read();
        }

        // The reader is left on the closing bracket, not past it.
        return new RecordReaderStj<T>(items);
    }
}
