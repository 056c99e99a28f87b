/*
 * Serializes named values to JSON as an array of objects, each holding a name, a type tag and a
 * value. The converter's Switch picks the per-kind writer for each value. Sequences and records
 * call back into the same converter, so nested data produces nested arrays. Record entries reuse
 * WriteJsonAsync, so they keep their names, while sequence elements are written as unnamed
 * type/value objects. For example, the pair ("city", "Oslo") becomes
 * [{"name":"city","type":"string","value":"Oslo"}].
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Engine.Parser.Converters;
using Engine.Parser.Readers;

namespace Engine.Parser.Writers;

internal partial class JsonDataWriterV1<TData> : IWriter<TData>
{
    private readonly IDataWriterConverter<TData> _dataWriterConverter;
    /// <summary>
    /// Only used to derive ContentType.
    /// </summary>
    private readonly EngineParserVersion _version;

    public JsonDataWriterV1(IDataWriterConverter<TData> dataWriterConverter,
        EngineParserVersion version)
    {
        _dataWriterConverter = dataWriterConverter;
        _version = version;
    }

    /// <summary>
    /// The cancellation token is passed only to the final flush, so writing the entries is not
    /// cancelled, and nothing is flushed until the whole array is written.
    /// </summary>
    public async ValueTask WriteAsync(Utf8JsonWriter writer, IEnumerable<KeyValuePair<string, TData>> things,
        CancellationToken cancellation = default)
    {
        writer.WriteStartArray();
        foreach (var p in things)
        {
            await WriteJsonAsync(writer, _dataWriterConverter, p.Key, p.Value);
        }

        writer.WriteEndArray();
        await writer.FlushAsync(cancellation);
    }


    /// <summary>
    /// Derived from the version given at construction.
    /// </summary>
    public string ContentType => VersionParser.Instance.ToContentType(_version);

    private static async ValueTask WriteJsonAsync(Utf8JsonWriter writer, IDataWriterConverter<TData> converter,
        string name, TData thing)
    {
        // Entries with a null or empty name are dropped silently and write nothing at all, so the
        // output can have fewer entries than the input.
        if (string.IsNullOrEmpty(name))
        {
            return;
        }

        // The name, type and value properties share this one object, so each per-kind writer below
        // must add only its type and value and must not open its own object.
        writer.WriteStartObject();

        // Write the Key
        writer.WritePropertyName("name");
        writer.WriteStringValue(name);

        await converter.Switch(thing,
            () => WriteNullValue(writer),
            value => WriteStringValue(writer, value),
            value => WriteNumberValue(writer, value),
            value => WriteDateTimeValue(writer, value),
            value => WriteDateTimeOffsetValue(writer, value),
            value => WriteBooleanValue(writer, value),
            value => WriteBinary(writer, value),
            values => WriteSequence(writer, converter, values),
            value => WriteRecord(writer, converter, value),
            (columns, rows) => WriteTable(writer, converter, columns, rows)
        );

        writer.WriteEndObject();
    }

    /// <summary>
    /// Example: a sequence of "a" and "b" writes
    /// "type":"sequence","value":[{"type":"string","value":"a"},{"type":"string","value":"b"}].
    /// </summary>
    private static async ValueTask WriteSequence(Utf8JsonWriter writer,
        IDataWriterConverter<TData> converter, IEnumerable<TData> values)
    {
        WritePropertyWithValue(writer, "type", "sequence");

        writer.WritePropertyName("value");
        await WriteSequenceValue(writer, converter, values);
    }

    private static async ValueTask WriteSequenceValue(Utf8JsonWriter writer,
        IDataWriterConverter<TData> converter, IEnumerable<TData> values)
    {
        // A null sequence writes JSON null after the type tag rather than an empty array.
        if (values == null)
        {
            writer.WriteNullValue();
            return;
        }
        
        // These delegates are created once and reused for every element, instead of allocating new
        // closures on each pass through the loop.
        var _nullAction = new Action(() => WriteNullValue(writer));
        var _textAction = new Action<string>(v => WriteStringValue(writer, v));
        var _numberAction = new Action<decimal?>(v => WriteNumberValue(writer, v));
        var _dateAction = new Action<DateTime?>(v => WriteDateTimeValue(writer, v));
        var _dateOffsetAction = new Action<DateTimeOffset?>(v => WriteDateTimeOffsetValue(writer, v));
        var _booleanAction = new Action<bool?>(v => WriteBooleanValue(writer, v));
        var _binaryAction = new Action<BinaryReference>(v => WriteBinary(writer, v));
        var _sequenceFunc = new Func<IEnumerable<TData>, ValueTask>(v => WriteSequence(writer, converter, v));
        var _recordFunc =
            new Func<IEnumerable<KeyValuePair<string, TData>>, ValueTask>(v => WriteRecord(writer, converter, v));
        var _tableFunc =
            new Func<IEnumerable<(string, FieldType)>, Func<IAsyncEnumerable<IEnumerable<TData>>>, ValueTask>(
                (c, r) => WriteTable(writer, converter, c, r)
            );

        writer.WriteStartArray();
        foreach (var value in values)
        {
            // Each element gets its own object, because the per-kind writers emit only the type
            // and value properties.
            writer.WriteStartObject();
            await converter.Switch(value, _nullAction, _textAction, _numberAction, _dateAction, _dateOffsetAction,
                _booleanAction, _binaryAction, _sequenceFunc, _recordFunc, _tableFunc);
            writer.WriteEndObject();
        }

        writer.WriteEndArray();
    }

    private static ValueTask WriteTable(Utf8JsonWriter writer, IDataWriterConverter<TData> converter,
        IEnumerable<(string, FieldType)> columns, Func<IAsyncEnumerable<IEnumerable<TData>>> rows)
    {
        // The row source is a factory and is passed on unchanged to WriteTableValue.
        WritePropertyWithValue(writer, "type", "table");

        writer.WritePropertyName("value");
        return WriteTableValue(writer, converter, columns, rows);
    }

    private static ValueTask WriteRecord(Utf8JsonWriter writer, IDataWriterConverter<TData> converter,
        IEnumerable<KeyValuePair<string, TData>> value)
    {
        WritePropertyWithValue(writer, "type", "record");

        writer.WritePropertyName("value");
        return WriteRecordValue(writer, converter, value);
    }

    private static async ValueTask WriteRecordValue(Utf8JsonWriter writer, IDataWriterConverter<TData> converter,
        IEnumerable<KeyValuePair<string, TData>> value)
    {
        // Check if record is null
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        // This is a Record so we are going to write as a JSON Array since the schema defines
        // an object as a name/value pair, this means we can't use JSON object which has
        // a more complex syntax so instead, we write a record value as an array,
        // i.e. [{ "name": "phone", "value" : { "type": "number", "value": 8.22 } }, ...]
        writer.WriteStartArray();

        // Entries go through WriteJsonAsync, so fields with empty names are skipped here as well.
        foreach (var p in value)
        {
            await WriteJsonAsync(writer, converter, p.Key, p.Value);
        }

        writer.WriteEndArray();
    }

    private static void WriteBinary(Utf8JsonWriter writer, BinaryReference value)
    {
        WritePropertyWithValue(writer, "type", "binary");

        writer.WritePropertyName("value");
        WriteBinaryValue(writer, value);
    }

    private static void WriteBinaryValue(Utf8JsonWriter writer, BinaryReference value)
    {
        // A null reference writes JSON null, while a present one writes an object with reference
        // and expiry properties.
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        writer.WritePropertyName(StaticProperties.ReferencePropertyName);
        writer.WriteStringValue(value.Reference);

        writer.WritePropertyName(StaticProperties.ExpiresAtPropertyName);
        // A missing expiry is written as an empty string rather than null, and BinaryReaderV1
        // reads an empty string back as no expiry.
        if (value.ExpiresAt is null)
        {
            writer.WriteStringValue(string.Empty);
        }
        else
        {
            writer.WriteNullableDateTimeOffsetV1(value.ExpiresAt.Value);
        }

        writer.WriteEndObject();
    }

    private static void WriteBooleanValue(Utf8JsonWriter writer, bool? value)
    {
        WritePropertyWithValue(writer, "type", "boolean");

        writer.WritePropertyName("value");
        writer.WriteNullableBoolean(value);
    }

    /// <summary>
    /// DateTime and DateTimeOffset both get the datetime tag, so the output does not record which
    /// of the two was written.
    /// </summary>
    private static void WriteDateTimeValue(Utf8JsonWriter writer, DateTime? value)
    {
        WritePropertyWithValue(writer, "type", "datetime");

        writer.WritePropertyName("value");
        writer.WriteNullableDateTimeOffsetV1(value);
    }

    private static void WriteDateTimeOffsetValue(Utf8JsonWriter writer, DateTimeOffset? value)
    {
        WritePropertyWithValue(writer, "type", "datetime");

        writer.WritePropertyName("value");
        writer.WriteNullableDateTimeOffsetV1(value);
    }

    private static void WriteNumberValue(Utf8JsonWriter writer, decimal? value)
    {
        WritePropertyWithValue(writer, "type", "number");

        writer.WritePropertyName("value");
        writer.WriteNullableNumber(value);
    }

    /// <summary>
    /// Null values still carry a type tag, so every entry has the same three properties.
    /// </summary>
    private static void WriteNullValue(Utf8JsonWriter writer)
    {
        WritePropertyWithValue(writer, "type", "null");

        writer.WritePropertyName("value");
        writer.WriteNullValue();
    }

    /// <summary>
    /// Unlike the other writers, the value goes out directly as a string property; Utf8JsonWriter
    /// writes a null string as JSON null.
    /// </summary>
    private static void WriteStringValue(Utf8JsonWriter writer, string value)
    {
        WritePropertyWithValue(writer, "type", "string");
        WritePropertyWithValue(writer, "value", value);
    }

    /// <summary>
    /// Shared helper for string-valued properties such as the type tags.
    /// </summary>
    private static void WritePropertyWithValue(Utf8JsonWriter writer, string name, string value)
    {
        writer.WritePropertyName(name);
        writer.WriteStringValue(value);
    }
}
