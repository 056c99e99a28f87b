/*
 * Parses a JSON table object eagerly: a headers array of name/type objects, then a rows array of
 * arrays. Create walks the reader once and validates each token. It first reads the columns, then
 * converts every cell through the synchronous converter and stores each row as an array. Nested
 * sequence, record and table cells recurse through their own readers, and readValue is handed down
 * to them. After that, Read and GetNextValue only step through the buffered rows.
 */
using Engine.Parser.Converters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Engine.Parser.Readers.Stj.V0;

internal class TableReaderStjV0<T> : ISyncTableReader<T>
{
    private readonly List<T[]> _rows;
    /// <summary>
    /// Starts before the first row, so Read must be called once before GetNextValue.
    /// </summary>
    private int _currentRow = -1;

    private TableReaderStjV0(IReadOnlyList<(string Name, FieldType Type)> columns, List<T[]> rows)
    {
        Columns = columns;
        _rows = rows;
    }

    public IReadOnlyList<(string Name, FieldType Type)> Columns { get; }

    /// <summary>
    /// The reader must be on the table's StartObject, and headers must come before rows. On return
    /// the reader sits on the token after the last row, normally the rows array's EndArray rather
    /// than the object's EndObject.
    /// </summary>
    public static TableReaderStjV0<T> Create(ref Utf8JsonReader reader, ISyncDataReaderConverter<T> converter, ReadValue<T> readValue)
    {
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new InvalidDataException("Expected a JSON object");
        }
        reader.Read();

        reader.ValidateTypeAndValue(JsonTokenType.PropertyName, Utf8PropertyNames.Headers, "Expected table headers");

        var columns = ReadColumns(ref reader);

        // ReadColumns leaves the reader on the headers' EndArray, so one Read reaches the next
        // property name.
        reader.Read();
        reader.ValidateTypeAndValue(JsonTokenType.PropertyName, Utf8PropertyNames.Rows, "Expected table rows");

        reader.Read();
        reader.ValidateType(JsonTokenType.StartArray);

        var rows = ReadRows(ref reader, columns, converter, readValue);

        return new(columns, rows);
    }

    /// <summary>
    /// An empty headers array gives zero columns, and then every row must be an empty array.
    /// </summary>
    private static List<(string Name, FieldType Type)> ReadColumns(ref Utf8JsonReader reader)
    {
        List<(string, FieldType)> columns = [];

        reader.Read();
        reader.ValidateType(JsonTokenType.StartArray);

        reader.Read();
        while (reader.TokenType == JsonTokenType.StartObject)
        {
            ReadHeaderRow(ref reader, columns);
        }

        return columns;
    }

    /// <summary>
    /// Each header must hold name then type and nothing else. The last Read steps past EndObject so
    /// that the caller's loop sees the next header or the array's end.
    /// </summary>
    private static void ReadHeaderRow(ref Utf8JsonReader reader, List<(string Name, FieldType Type)> columns)
    {
        reader.Read();
        reader.ValidateTypeAndValue(JsonTokenType.PropertyName, Utf8PropertyNames.Name, "Expected a name");

        reader.Read();
        var name = reader.GetString();
        if (string.IsNullOrEmpty(name))
        {
            throw new InvalidDataException("Column name is invalid as it is null or empty");
        }

        reader.Read();
        reader.ValidateTypeAndValue(JsonTokenType.PropertyName, Utf8PropertyNames.Type, "Expected a type");

        reader.Read();
        var type = FieldTypeConverter.GetFieldType(ref reader);

        columns.Add((name, type));

        reader.Read();
        reader.ValidateType(JsonTokenType.EndObject);

        reader.Read();
    }

    /// <summary>
    /// Each row must hold exactly one value per column, in column order. With too many values, the
    /// EndArray check fails; with too few, a cell is read on the EndArray token.
    /// </summary>
    private static List<T[]> ReadRows(ref Utf8JsonReader reader, List<(string Name, FieldType Type)> columns, ISyncDataReaderConverter<T> converter, ReadValue<T> readValue)
    {
        List<T[]> rows = [];

        reader.Read();

        var count = columns.Count;

        while (reader.TokenType == JsonTokenType.StartArray)
        {
            reader.Read();

            var row = new T[count];

            for (int i = 0; i < count; i++)
            {
                var (name, type) = columns[i];

                row[i] = ReadCellValue(ref reader, name, type, converter, readValue);

                // This assumes the cell read left the reader on the cell's last token, as the
                // scalar arms and ReadTableCell do.
                reader.Read();
            }

            reader.ValidateType(JsonTokenType.EndArray);
            reader.Read();

            rows.Add(row);
        }

        return rows;
    }

    /// <summary>
    /// The declared column type is used, not the token type. A JSON null in a scalar column becomes
    /// a null argument, and a Null column calls ConvertNull without reading the token. For example,
    /// a number column with token 12.5 calls ConvertNumber(name, 12.5m). DateTime text goes through
    /// DateTime.Parse with the current culture.
    /// </summary>
    private static T ReadCellValue(ref Utf8JsonReader reader, string name, FieldType type, ISyncDataReaderConverter<T> converter, ReadValue<T> readValue)
    {
        return type switch
        {
            FieldType.Null => converter.ConvertNull(name),
            FieldType.String => converter.ConvertString(name, reader.TokenType == JsonTokenType.Null ? null : reader.GetString()),
            FieldType.Numeric => converter.ConvertNumber(name, reader.TokenType == JsonTokenType.Null ? null : reader.GetDecimal()),
            FieldType.Boolean => converter.ConvertBoolean(name, reader.TokenType == JsonTokenType.Null ? null : reader.GetBoolean()),
            FieldType.DateTime => converter.ConvertDateTime(name, reader.TokenType == JsonTokenType.Null ? null : DateTime.Parse(reader.GetString()!)),
            FieldType.Binary => ReadBinaryCell(ref reader, name, converter),
            FieldType.Sequence => ReadSequenceCell(ref reader, name, converter, readValue),
            FieldType.Record => ReadRecordCell(ref reader, name, converter, readValue),
            FieldType.Table => ReadTableCell(ref reader, name, converter, readValue),
            _ => throw new InvalidDataException($"Unknown field type: {type}"),
        };
    }

    private static T ReadBinaryCell(ref Utf8JsonReader reader, string name, ISyncDataReaderConverter<T> converter)
    {
        // A null binary, sequence, record or table cell returns default without calling the
        // converter.
        if (reader.TokenType == JsonTokenType.Null)
        {
            return default!;
        }
        // An object is read as a binary reference; any other token goes to the string overload.
        if (reader.TokenType == JsonTokenType.StartObject)
        {
            return converter.ConvertBinary(name, BinaryReaderStjV0.Create(ref reader));
        }
        else
        {
            return converter.ConvertBinary(name, reader.GetString()!);
        }
    }

    private static T ReadSequenceCell(ref Utf8JsonReader reader, string name, ISyncDataReaderConverter<T> converter, ReadValue<T> readValue)
    {
        if (reader.TokenType == JsonTokenType.Null)
        {
            return default!;
        }

        var sequence = SequenceReaderStj<T>.Create(ref reader, converter, readValue);

        if (sequence is not null)
        {
            return converter.ConvertSequence(name, sequence);
        }
        else
        {
            return default!;
        }
    }

    private static T ReadRecordCell(ref Utf8JsonReader reader, string name, ISyncDataReaderConverter<T> converter, ReadValue<T> readValue)
    {
        if (reader.TokenType == JsonTokenType.Null)
        {
            return default!;
        }

        var record = RecordReaderStj<T>.Create(ref reader, converter, readValue);

        if (record is not null)
        {
            return converter.ConvertRecord(name, record);
        }
        else
        {
            return default!;
        }
    }

    private static T ReadTableCell(ref Utf8JsonReader reader, string name, ISyncDataReaderConverter<T> converter, ReadValue<T> readValue)
    {
        if (reader.TokenType == JsonTokenType.Null)
        {
            return default!;
        }

        var tableReader = Create(ref reader, converter, readValue);
        var table = converter.ConvertTable(name, tableReader);

        // Create stops at the nested rows' EndArray, so one Read reaches the nested table's
        // closing brace.
        reader.Read();
        reader.ValidateType(JsonTokenType.EndObject);

        return table;
    }

    public bool Read()
    {
        _currentRow++;
        return _currentRow < _rows.Count;
    }

    /// <summary>
    /// Nothing advances here, so repeated calls for one ordinal return the same buffered value.
    /// Calling this before the first Read throws ArgumentOutOfRangeException.
    /// </summary>
    public T GetNextValue(int ordinal)
    {
        return _rows[_currentRow][ordinal];
    }
}
