/*
 * Serializes named TData values to JSON as an array of {"name","type","value"} objects. The
 * converter's Switch works out each value's kind and calls the matching callback, which writes the
 * type tag and the value; sequences, records and tables recurse back through Switch for their
 * contents. Tables are written differently: a headers list carries the column types, so their
 * cells are bare values. Date-time offsets are always written through the V0 helper, which drops
 * the offset.
 */
using System.Text.Json;
using Engine.Parser.Converters;
using Engine.Parser.Readers;

namespace Engine.Parser.Writers;

internal class JsonDataWriter<TData>
    : IWriter<TData>
{
    /// <summary>
    /// Classifies each TData and invokes one of ten callbacks; the lambdas passed to Switch are
    /// positional, so their order must match its parameter order.
    /// </summary>
    private readonly IDataWriterConverter<TData> _dataWriterConverter;
    /// <summary>
    /// Used only to report the content type; it does not change how values are written here.
    /// </summary>
    private readonly EngineParserVersion _version;

    public JsonDataWriter(
        IDataWriterConverter<TData> dataWriterConverter,
        EngineParserVersion version)
    {
        _dataWriterConverter = dataWriterConverter;
        _version = version;
    }

    /// <summary>
    /// For a single entry named "a" holding the number 1, the output is
    /// [{"name":"a","type":"number","value":1}]. Flushing after the closing bracket pushes the
    /// whole document to the writer's output.
    /// </summary>
    public async ValueTask WriteAsync(
        Utf8JsonWriter writer,
        IEnumerable<KeyValuePair<string, TData>> things,
        CancellationToken cancellation = default)
    {
        writer.WriteStartArray();
        foreach (var thing in things)
        {
            await WriteJsonAsync(writer, thing.Key, thing.Value);
        }
        writer.WriteEndArray();
        await writer.FlushAsync(cancellation);
    }

    public string? ContentType => VersionParser.Instance.ToContentType(_version);

    private async ValueTask WriteJsonAsync(Utf8JsonWriter writer, string name, TData thing)
    {
        // An entry with a null or empty name writes nothing at all, so it is left out of the
        // array, and out of a record's field list as well.
        if (string.IsNullOrEmpty(name))
        {
            return;
        }

        writer.WriteStartObject();
        writer.WritePropertyName("name");
        writer.WriteStringValue(name);

        await _dataWriterConverter.Switch(thing,
            () => WriteNullValue(writer),
            value => WriteStringValue(writer, value),
            value => WriteNumberValue(writer, value),
            value => WriteDateTimeValue(writer, value),
            value => WriteDateTimeOffsetValue(writer, value),
            value => WriteBooleanValue(writer, value),
            value => WriteBinary(writer, value),
            values => WriteSequence(writer, values),
            value => WriteRecord(writer, value),
            (columns, rows) => WriteTable(writer, columns, rows));

        writer.WriteEndObject();
    }

    private async ValueTask WriteSequence(Utf8JsonWriter writer, IEnumerable<TData> values)
    {
        // WriteSequence writes the tag and the property name, then WriteSequenceValue writes the
        // array; table cells call WriteSequenceValue directly because they carry no tag.
        WritePropertyWithValue(writer, "type", Types.Sequence);
        writer.WritePropertyName("value");
        await WriteSequenceValue(writer, values);
    }

    private async ValueTask WriteSequenceValue(Utf8JsonWriter writer, IEnumerable<TData> values)
    {
        // A null sequence becomes JSON null rather than an empty array.
        if (values is null)
        {
            writer.WriteNullValue();
        }
        else
        {
            writer.WriteStartArray();
            foreach (var thing in values)
            {
                // Each element is wrapped in its own object with type and value but no name,
                // unlike top-level entries.
                writer.WriteStartObject();

                await _dataWriterConverter.Switch(thing,
                    () => WriteNullValue(writer),
                    value => WriteStringValue(writer, value),
                    value => WriteNumberValue(writer, value),
                    value => WriteDateTimeValue(writer, value),
                    value => WriteDateTimeOffsetValue(writer, value),
                    value => WriteBooleanValue(writer, value),
                    value => WriteBinary(writer, value),
                    values => WriteSequence(writer, values),
                    value => WriteRecord(writer, value),
                    (columns, rows) => WriteTable(writer, columns, rows));

                writer.WriteEndObject();
            }
            writer.WriteEndArray();
        }
    }

    /// <summary>
    /// Rows arrive as a function, so they are only enumerated, asynchronously, once the headers
    /// have been written.
    /// </summary>
    private ValueTask WriteTable(
        Utf8JsonWriter writer,
        IEnumerable<(string name, FieldType type)> columns,
        Func<IAsyncEnumerable<IEnumerable<TData>>> rows)
    {
        WritePropertyWithValue(writer, "type", Types.Table);
        writer.WritePropertyName("value");
        return WriteTableValue(writer, columns, rows);
    }

    private async ValueTask WriteTableValue(
        Utf8JsonWriter writer,
        IEnumerable<(string name, FieldType type)> columns,
        Func<IAsyncEnumerable<IEnumerable<TData>>> getRowsAsync)
    {
        // Produces {"headers":[{"name":"id","type":...}],"rows":[[1],[2]]}, with one array per row
        // and the cells in column order.
        writer.WriteStartObject();
        writer.WriteTableHeaders(columns);

        writer.WritePropertyName(Utf8PropertyNames.Rows);
        writer.WriteStartArray();
        await foreach (var row in getRowsAsync())
        {
            writer.WriteStartArray();
            foreach (var data in row)
            {
                // Cells are written bare, without a type and value wrapper, because the headers
                // already give each column's type; nested sequences, records and tables go
                // straight to their Value methods.
                await _dataWriterConverter.Switch(data,
                    () => writer.WriteNullValue(),
                    value => writer.WriteStringValue(value),
                    value => writer.WriteNullableNumber(value),
                    value => writer.WriteNullableDateTime(value),
                    value => writer.WriteNullableDateTimeOffsetV0(value),
                    value => writer.WriteNullableBoolean(value),
                    value => WriteBinaryValue(writer, value),
                    values => WriteSequenceValue(writer, values),
                    value => WriteRecordValue(writer, value),
                    (subColumns, subRows) => WriteTableValue(writer, subColumns, subRows));
            }
            writer.WriteEndArray();
        }
        writer.WriteEndArray();

        writer.WriteEndObject();
    }

    private ValueTask WriteRecord(
        Utf8JsonWriter writer,
        IEnumerable<KeyValuePair<string, TData>> value)
    {
        WritePropertyWithValue(writer, "type", Types.Record);
        writer.WritePropertyName("value");
        return WriteRecordValue(writer, value);
    }

    /// <summary>
    /// A null record becomes JSON null; otherwise each field becomes a named entry in an array,
    /// just as at top level.
    /// </summary>
    private async ValueTask WriteRecordValue(
        Utf8JsonWriter writer,
        IEnumerable<KeyValuePair<string, TData>> value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
        }
        else
        {
            writer.WriteStartArray();
            foreach (var pair in value)
            {
                await WriteJsonAsync(writer, pair.Key, pair.Value);
            }
            writer.WriteEndArray();
        }
    }

    private static void WriteBinary(Utf8JsonWriter writer, BinaryReference value)
    {
        WritePropertyWithValue(writer, "type", Types.Binary);
        writer.WritePropertyName("value");
        WriteBinaryValue(writer, value);
    }

    /// <summary>
    /// Writes {"reference":...,"expiresAt":...} using the names from StaticProperties; a null
    /// reference object becomes JSON null.
    /// </summary>
    private static void WriteBinaryValue(Utf8JsonWriter writer, BinaryReference value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
        }
        else
        {
            writer.WriteStartObject();
            writer.WritePropertyName(StaticProperties.ReferencePropertyName);
            writer.WriteStringValue(value.Reference);
            writer.WritePropertyName(StaticProperties.ExpiresAtPropertyName);
            // A missing expiry is written as an empty string rather than JSON null, so the
            // property is always a string.
            if (value.ExpiresAt is null)
            {
                writer.WriteStringValue(string.Empty);
            }
            else
            {
                writer.WriteStringValue(value.ExpiresAt.Value);
            }
            writer.WriteEndObject();
        }
    }

    private static void WriteBooleanValue(Utf8JsonWriter writer, bool? value)
    {
        WritePropertyWithValue(writer, "type", Types.Boolean);
        writer.WritePropertyName("value");
        writer.WriteNullableBoolean(value);
    }

    private static void WriteDateTimeValue(Utf8JsonWriter writer, DateTime? value)
    {
        WritePropertyWithValue(writer, "type", Types.DateTime);
        writer.WritePropertyName("value");
        writer.WriteNullableDateTime(value);
    }

    private static void WriteDateTimeOffsetValue(Utf8JsonWriter writer, DateTimeOffset? value)
    {
        // Offsets share the datetime tag with DateTime and lose their offset through the V0
        // helper.
        WritePropertyWithValue(writer, "type", Types.DateTime);
        writer.WritePropertyName("value");
        writer.WriteNullableDateTimeOffsetV0(value);
    }

    private static void WriteNumberValue(Utf8JsonWriter writer, decimal? value)
    {
        WritePropertyWithValue(writer, "type", Types.Number);
        writer.WritePropertyName("value");
        writer.WriteNullableNumber(value);
    }

    private static void WriteNullValue(Utf8JsonWriter writer)
    {
        WritePropertyWithValue(writer, "type", Types.Null);
        writer.WritePropertyName("value");
        writer.WriteNullValue();
    }

    private static void WriteStringValue(Utf8JsonWriter writer, string value)
    {
        // Both the tag and the value go through WritePropertyWithValue; a null string is written
        // as JSON null.
        WritePropertyWithValue(writer, "type", Types.String);
        WritePropertyWithValue(writer, "value", value);
    }

    private static void WritePropertyWithValue(Utf8JsonWriter writer, string name, string? value)
    {
        writer.WritePropertyName(name);
        writer.WriteStringValue(value);
    }
}
