/*
 * Streams a table from a Newtonsoft JsonTextReader shaped as {headers: [{name, type}, ...], rows:
 * [[...], ...]}. Create reads the headers into Columns and leaves the shared reader on the rows
 * array. Callers then call Read to enter each row and GetNextValueAsync once per column in ordinal
 * order. Nested tables, records and sequences are read from the same underlying reader, so values
 * must be consumed strictly in sequence.
 */
using Engine.Parser.Converters;
using Newtonsoft.Json;
namespace Engine.Parser.Readers.V0;
internal class TableReader<T> : ITableReader<T>
{
    private readonly JsonTextReader _reader;
    private readonly Func<string, FieldType, JsonTextReader, ValueTask<T>> _readValueAsync;

    /// <summary>
    /// Records whether the first Read has stepped off the rows' opening bracket. Later calls must
    /// not advance again, because GetNextValueAsync already leaves the reader on the next row.
    /// </summary>
    private bool _startedReadingRows;

    private TableReader(JsonTextReader reader,
        IReadOnlyList<(string, FieldType)> columns,
        Func<string, FieldType, JsonTextReader, ValueTask<T>> readValueAsync)
    {
        Columns = columns;
        _reader = reader;
        _readValueAsync = readValueAsync;
    }

    public IReadOnlyList<(string, FieldType)> Columns { get; }

    public static TableReader<T> Create(JsonTextReader reader,
        Func<string, FieldType, JsonTextReader, ValueTask<T>> readValueAsync)
    {
        if (reader.TokenType != JsonToken.StartObject)
        {
            throw new InvalidDataException("Expected a JSON object");
        }

        reader.Read();
        reader.ValidateTypeAndValue(JsonToken.PropertyName, "headers",
            $"Expected table headers");

        var columns = ReadColumns(reader);

        reader.Read();
        reader.ValidateTypeAndValue(JsonToken.PropertyName, "rows",
            $"Expected table rows");

        reader.Read();
        reader.ValidateType(JsonToken.StartArray,
            $$"""Expected an array start, found: {{reader.TokenType}}""");


        return new TableReader<T>(reader, columns, readValueAsync);
    }

    private static List<(string, FieldType)> ReadColumns(Newtonsoft.Json.JsonReader reader)
    {
        var columns = new List<(string, FieldType)>();

        reader.Read();

        reader.ValidateType(JsonToken.StartArray,
            $$"""Expected an array start, found: {{reader.TokenType}}""");

        // start reading the first row
        reader.Read();

        // ReadHeaderRow ends on the token after each header object, so the loop stops at the
        // headers' closing bracket, which Create then steps past. An empty headers array gives no
        // columns.
        while (reader.TokenType == JsonToken.StartObject)
        {
            ReadHeaderRow(reader, columns);
        }

        return columns;
    }

    private static void ReadHeaderRow(Newtonsoft.Json.JsonReader reader, List<(string, FieldType)> columns)
    {
        reader.Read();
        reader.ValidateTypeAndValue(JsonToken.PropertyName, "name", "Expected a name");

        reader.Read();

        if (reader.Value is not string name || string.IsNullOrEmpty(name))
        {
            throw new InvalidDataException("Column name is invalid as it is null or empty");
        }

        reader.Read();
        reader.ValidateTypeAndValue(JsonToken.PropertyName, "type", "Expected a type");

        reader.Read();



        // A type token that is not a string reaches GetFieldType as null.
        var type = FieldTypeConverter.GetFieldType(reader.Value as string);

        columns.Add((name, type));

        reader.Read();

        reader.ValidateType(JsonToken.EndObject,
            $$"""Expected end of an object, found: {{reader.TokenType}}""");

        reader.Read();
    }

    T ITableReader<T>.GetBoolean(IDataReaderConverter<T> readerConverter, int ordinal)
    {
        // Ordinals index Columns, so an ordinal outside 0 to Count-1 throws from the list indexer.
        var columnName = Columns[ordinal].Item1;
        // The cast yields null for a JSON null and throws for any non-boolean value.
        return readerConverter.ConvertBoolean(columnName, (bool?)_reader.Value);
    }

    T ITableReader<T>.GetBinary(IDataReaderConverter<T> readerConverter, int ordinal)
    {
        var columnName = Columns[ordinal].Item1;
        switch (_reader.TokenType)
        {
            case JsonToken.StartObject:
                return readerConverter.ConvertBinary(columnName,
                    BinaryReader.Create(_reader));
            case JsonToken.Null:
                // A null binary returns default without calling the converter, unlike GetNull.
                return default;
            default:
                return readerConverter.ConvertBinary(columnName, _reader.Value?.ToString());
        }
    }

    async ValueTask<T> ITableReader<T>.GetSequenceAsync(IDataReaderConverter<T> readerConverter, int ordinal)
    {
        var columnName = Columns[ordinal].Item1;

        if (_reader.TokenType == JsonToken.Null)
        {
            return default;
        }

        // SequenceReader leaves the reader on the nested array's closing token, which
        // GetNextValueAsync's own advance steps past.
        return await readerConverter.ConvertSequenceAsync(columnName,
            new SequenceReader<T>(_reader, _readValueAsync));
    }

    async ValueTask<T> ITableReader<T>.GetTableAsync(IDataReaderConverter<T> readerConverter, int ordinal)
    {
        var columnName = Columns[ordinal].Item1;

        if (_reader.TokenType == JsonToken.Null)
        {
            return default;
        }

        // The nested table shares _reader. Once the converter has read its rows to the end, this
        // read and GetNextValueAsync's own advance together move past the nested table's closing
        // brace.
        var output = await readerConverter.ConvertTableAsync(columnName,
            Create(_reader, _readValueAsync));

        await _reader.ReadAsync();

        return output;
    }

    async ValueTask<T> ITableReader<T>.GetRecordAsync(IDataReaderConverter<T> readerConverter, int ordinal)
    {
        var columnName = Columns[ordinal].Item1;

        if (_reader.TokenType == JsonToken.Null)
        {
            return default;
        }

        return await readerConverter.ConvertRecordAsync(columnName,
            new RecordReader<T>(_reader, _readValueAsync));
    }

    T ITableReader<T>.GetDateTime(IDataReaderConverter<T> readerConverter, int ordinal)
    {
        var columnName = Columns[ordinal].Item1;
        // Convert.ToDateTime accepts a DateTime already produced by the reader or a date string,
        // and throws for other value types.
        return readerConverter.ConvertDateTime(columnName,
            _reader.Value is null ? null : Convert.ToDateTime(_reader.Value));
    }

    T ITableReader<T>.GetNumber(IDataReaderConverter<T> readerConverter, int ordinal)
    {
        var columnName = Columns[ordinal].Item1;
        // For example, an integer token 42 becomes 42m and a float 1.5 becomes 1.5m, while a
        // non-numeric string throws.
        return readerConverter.ConvertNumber(columnName,
            _reader.Value is null ? null : Convert.ToDecimal(_reader.Value));
    }

    T ITableReader<T>.GetString(IDataReaderConverter<T> readerConverter, int ordinal)
    {
        var columnName = Columns[ordinal].Item1;
        return readerConverter.ConvertString(columnName, _reader.Value?.ToString());
    }

    T ITableReader<T>.GetNull(IDataReaderConverter<T> readerConverter, int ordinal)
    {
        var columnName = Columns[ordinal].Item1;
        return readerConverter.ConvertNull(columnName);
    }

    /// <summary>
    /// Returns true with the reader on a row's first cell, or false when the current token is not a
    /// row's opening bracket, normally the end of the rows array.
    /// </summary>
    public bool Read()
    {
        if (!_startedReadingRows)
        {
            _reader.Read();
            _startedReadingRows = true;
        }

        if (_reader.TokenType != JsonToken.StartArray)
        {
            return false;
        }

        _reader.Read();

        return true;
    }

    public async ValueTask<T> GetNextValueAsync(IDataReaderConverter<T> converter, int ordinal)
    {
        // GetAsync picks the getter for the column's type while the reader is still on the value
        // token.
        var output = await this.GetAsync(converter, ordinal);

        await _reader.ReadAsync();

        // After the last column the row must close. Reading past its bracket lands on the next row
        // or on the end of the rows, which Read then checks.
        if (ordinal == Columns.Count - 1)
        {
            _reader.ValidateType(JsonToken.EndArray,
                $$"""Expected an array end, found: {{_reader.TokenType}}""");

            await _reader.ReadAsync();
        }

        return output;
    }
}
