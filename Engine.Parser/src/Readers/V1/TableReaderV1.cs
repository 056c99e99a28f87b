/*
 * Reads a table stored as an object: a headers array of name and type objects, followed by a rows
 * array of cell arrays. Create consumes the headers and stops on the rows' StartArray. The caller
 * then calls Read once per row and GetNextValueAsync for each column in order from 0 to
 * Columns.Count - 1, because the JSON reader is forward-only and each call's advance puts it on
 * the next cell. The scalar getters convert the current token without moving. Nested sequence,
 * table and record cells are read through nested readers that share the JSON reader and this
 * class's value callback.
 */
using System.IO;
using System.Runtime.CompilerServices;
using Engine.Parser.Converters;
using Engine.Parser.Readers.V0;
using Newtonsoft.Json;

namespace Engine.Parser.Readers.V1;

internal class TableReaderV1<T> : ITableReader<T>
{
    private readonly JsonTextReader _reader;
    private readonly Func<string, FieldType, JsonTextReader, ValueTask<T>> _readValueAsync;
    /// <summary>
    /// False until the first Read, which must first step from the rows' StartArray onto the first
    /// row's StartArray.
    /// </summary>
    private bool _startedReadingRows;

    private TableReaderV1(JsonTextReader reader, IReadOnlyList<(string, FieldType)> columns, Func<string, FieldType, JsonTextReader, ValueTask<T>> readValueAsync)
    {
        Columns = columns;
        _reader = reader;
        _readValueAsync = readValueAsync;
    }

    public IReadOnlyList<(string, FieldType)> Columns { get; }

    public static TableReaderV1<T> Create(JsonTextReader reader, Func<string, FieldType, JsonTextReader, ValueTask<T>> readValueAsync)
    {
        if (reader.TokenType != JsonToken.StartObject) throw new InvalidDataException("Expected a JSON object");
        reader.Read();
        reader.ValidateTypeAndValue(JsonToken.PropertyName, "headers", "Expected table headers");
        var columns = ReadColumns(reader);
        // Steps from the headers' EndArray onto the rows property name.
        reader.Read();
        reader.ValidateTypeAndValue(JsonToken.PropertyName, "rows", "Expected table rows");
        reader.Read();
        reader.ValidateType(JsonToken.StartArray, $"Expected an array start, found: {reader.TokenType}");
        return new TableReaderV1<T>(reader, columns, readValueAsync);
    }

    private static List<(string, FieldType)> ReadColumns(JsonReader reader)
    {
        var columns = new List<(string, FieldType)>();
        reader.Read();
        reader.ValidateType(JsonToken.StartArray, $"Expected an array start, found: {reader.TokenType}");
        reader.Read();

        // Each header object is consumed by ReadHeaderRow, which ends on the next header's
        // StartObject or on the headers' EndArray. An empty headers array gives no columns.
        while (reader.TokenType == JsonToken.StartObject)
            ReadHeaderRow(reader, columns);

        return columns;
    }

    private static void ReadHeaderRow(JsonReader reader, List<(string, FieldType)> columns)
    {
        reader.Read();
        reader.ValidateTypeAndValue(JsonToken.PropertyName, "name", "Expected a name");
        reader.Read();
        var name = reader.Value as string;

        if (string.IsNullOrEmpty(name))
            throw new InvalidDataException("Column name is invalid as it is null or empty");

        reader.Read();
        reader.ValidateTypeAndValue(JsonToken.PropertyName, "type", "Expected a type");
        reader.Read();
        var type = FieldTypeConverter.GetFieldType(reader.Value as string);
        columns.Add((name, type));
        reader.Read();
        reader.ValidateType(JsonToken.EndObject, $"Expected end of an object, found: {reader.TokenType}");
        reader.Read();
    }

    T ITableReader<T>.GetBoolean(IDataReaderConverter<T> readerConverter, int ordinal)
    {
        var name = Columns[ordinal].Item1;
        // The cast expects the cell to be a JSON boolean or null, and any other token throws
        // InvalidCastException.
        return readerConverter.ConvertBoolean(name, (bool?)_reader.Value);
    }

    T ITableReader<T>.GetBinary(IDataReaderConverter<T> readerConverter, int ordinal)
    {
        var name = Columns[ordinal].Item1;

        // A null binary cell returns default without calling the converter, while an object cell
        // is parsed as a binary reference.
        return _reader.TokenType switch
        {
            JsonToken.StartObject => readerConverter.ConvertBinary(name, BinaryReaderV1<T>.Create(_reader)),
            JsonToken.Null => default!,
            _ => readerConverter.ConvertBinary(name, _reader.Value?.ToString())
        };
    }

    async ValueTask<T> ITableReader<T>.GetSequenceAsync(IDataReaderConverter<T> readerConverter, int ordinal)
    {
        var name = Columns[ordinal].Item1;

        if (_reader.TokenType == JsonToken.Null)
            return default!;

        // Unlike the top-level sequence, the reader is not advanced before the sequence reader is
        // built here, and GetNextValueAsync's own advance steps past the sequence end.
        return await readerConverter.ConvertSequenceAsync(name, new SequenceReader<T>(_reader, _readValueAsync));
    }

    async ValueTask<T> ITableReader<T>.GetTableAsync(IDataReaderConverter<T> readerConverter, int ordinal)
    {
        var name = Columns[ordinal].Item1;

        if (_reader.TokenType == JsonToken.Null)
            return default!;

        // Once the converter has read all nested rows, the nested reader rests on the inner rows'
        // EndArray. This advance moves to the inner table's EndObject, so GetNextValueAsync's own
        // advance reaches the next cell.
        var output = await readerConverter.ConvertTableAsync(name, TableReaderV1<T>.Create(_reader, _readValueAsync));
        await _reader.ReadAsync();
        return output;
    }

    async ValueTask<T> ITableReader<T>.GetRecordAsync(IDataReaderConverter<T> readerConverter, int ordinal)
    {
        var name = Columns[ordinal].Item1;

        if (_reader.TokenType == JsonToken.Null)
            return default!;

        return await readerConverter.ConvertRecordAsync(name,
            new RecordReader<T>(_reader, _readValueAsync));
    }

    T ITableReader<T>.GetDateTime(IDataReaderConverter<T> readerConverter, int ordinal)
    {
        var name = Columns[ordinal].Item1;
        return readerConverter.ConvertDateTimeOffset(name, _reader.ReadNullableDateTimeOffset());
    }

    T ITableReader<T>.GetNumber(IDataReaderConverter<T> readerConverter, int ordinal)
    {
        var name = Columns[ordinal].Item1;
        // A numeric cell arrives as a string: the advance onto the cell reads it as one.
        decimal? value = _reader.Value is null ? null : decimal.Parse(_reader.Value as string, System.Globalization.CultureInfo.InvariantCulture);
        return readerConverter.ConvertNumber(name, value);
    }

    T ITableReader<T>.GetString(IDataReaderConverter<T> readerConverter, int ordinal)
    {
        var name = Columns[ordinal].Item1;
        return readerConverter.ConvertString(name, _reader.Value?.ToString());
    }

    T ITableReader<T>.GetNull(IDataReaderConverter<T> readerConverter, int ordinal)
    {
        var name = Columns[ordinal].Item1;
        // A null column is converted from its name alone, without looking at the current token.
        return readerConverter.ConvertNull(name);
    }

    public bool Read()
    {
        if (!_startedReadingRows)
        {
            _reader.Read();
            _startedReadingRows = true;
        }

        // Any token other than a row's StartArray, normally the rows' EndArray, ends the table
        // without advancing, so later calls keep returning false.
        if (_reader.TokenType != JsonToken.StartArray)
            return false;

        // Text, number and date-time cells are read as string tokens, keeping the number's digits and
        // the date's text; other columns use a plain read.
        if (Columns.Count > 0 && IsReadAsString(0))
            _reader.ReadAsString();
        else
            _reader.Read();

        return true;
    }

    public async ValueTask<T> GetNextValueAsync(IDataReaderConverter<T> converter, int ordinal)
    {
        var output = await this.GetAsync(converter, ordinal);

        // The read for the next cell is chosen by that cell's column type, matching Read's choice
        // for column 0. For example, with columns (id, Numeric) and (ok, Boolean) and the row [12,
        // true], Read gets the string "12". GetNextValueAsync for 0 converts 12 and then
        // plain-reads true, and for 1 it converts true and advances onto the EndArray.
        if (ordinal + 1 < Columns.Count && IsReadAsString(ordinal + 1))
            await _reader.ReadAsStringAsync();
        else
            await _reader.ReadAsync();

        // After the last column the row's EndArray is required and stepped past, onto the next
        // row's StartArray or onto the rows' EndArray that makes Read return false.
        if (ordinal == Columns.Count - 1)
        {
            _reader.ValidateType(JsonToken.EndArray, $"Expected an array end, found: {_reader.TokenType}");
            await _reader.ReadAsync();
        }

        return output;
    }

    private bool IsReadAsString(int ordinal) =>
        Columns[ordinal].Item2 is FieldType.String or FieldType.Numeric or FieldType.DateTime;
}
