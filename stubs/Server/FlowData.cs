// Stands in for the workflow server and the sign-in service: connector arguments and results in flowdata, through Engine.Parser.
using System.Text.Json;
using Engine.Parser;
using Engine.Parser.Converters;
using Engine.Parser.Readers;

namespace Server;

/// <summary>
/// A table result: named, typed columns and rows of cells.
/// </summary>
public sealed record FlowTable(IReadOnlyList<(string Name, FieldType Type)> Columns, IReadOnlyList<object?[]> Rows);

/// <summary>
/// Flowdata values as plain objects: null, string, decimal, bool, DateTimeOffset, BinaryReference, a record
/// as a name-value dictionary, a sequence as a list, a table written from <see cref="FlowTable"/> and read as
/// a list of row records (the form the client sends its tables in).
/// </summary>
public sealed class FlowData : IDataWriterConverterFactory<object?>, ISyncDataReaderConverterFactory<object?>,
    IDataWriterConverter<object?>, ISyncDataReaderConverter<object?>
{
    public const string MediaType = VersionConstants.ContentType;

    private static readonly FlowData Instance = new();

    public static Dictionary<string, object?> Read(EngineParserVersion version, ReadOnlySpan<byte> parameters) =>
        Utf8ReaderFactory.CreateReader(DefaultDataDictionaryConverterFactory.Create<object?>(), Instance, version).Read(parameters);

    public static async Task<(byte[] Body, string ContentType)> Write(EngineParserVersion version, IReadOnlyDictionary<string, object?> results)
    {
        var writer = WriterFactory.CreateWriter(Instance, version);
        using var stream = new MemoryStream();
        await using (var json = new Utf8JsonWriter(stream))
            await writer.WriteAsync(json, results);
        return (stream.ToArray(), writer.ContentType);
    }

    IDataWriterConverter<object?> IDataWriterConverterFactory<object?>.Create(EngineParserVersion version) => this;

    ISyncDataReaderConverter<object?> ISyncDataReaderConverterFactory<object?>.Create(EngineParserVersion version) => this;

    public async ValueTask Switch(object? value, Action onNull, Action<string?> onString, Action<decimal?> onNumber,
        Action<DateTime?> onDateTime, Action<DateTimeOffset?> onDateTimeOffset, Action<bool?> onBoolean,
        Action<BinaryReference> onBinary, Func<IEnumerable<object?>, ValueTask> onSequence,
        Func<IEnumerable<KeyValuePair<string, object?>>, ValueTask> onRecord,
        Func<IEnumerable<(string Name, FieldType Type)>, Func<IAsyncEnumerable<IEnumerable<object?>>>, ValueTask> onTable)
    {
        if (value is FlowTable table)
            await onTable(table.Columns, () => table.Rows.ToAsyncEnumerable());
        else if (value is IEnumerable<KeyValuePair<string, object?>> record)
            await onRecord(record);
        else if (value is IEnumerable<object?> sequence)
            await onSequence(sequence);
        else if (value is string text)
            onString(text);
        else if (value is decimal number)
            onNumber(number);
        else if (value is bool flag)
            onBoolean(flag);
        else if (value is DateTimeOffset moment)
            onDateTimeOffset(moment);
        else if (value is BinaryReference binary)
            onBinary(binary);
        else
            onNull();
    }

    public object? ConvertNull(string name) => null;
    public object? ConvertString(string name, string? value) => value;
    public object? ConvertNumber(string name, decimal? value) => value;
    public object? ConvertDateTime(string name, DateTime? value) => value is { } date ? new DateTimeOffset(date) : null;
    public object? ConvertDateTimeOffset(string name, DateTimeOffset? value) => value;
    public object? ConvertBoolean(string name, bool? value) => value;
    public object? ConvertBinary(string name, string value) => new BinaryReference(value);
    public object? ConvertBinary(string name, IBinaryReader reader) => reader.Read();
    public object? ConvertSequence(string name, ISyncSequenceReader<object?> reader) => reader.Read().ToList();
    public object? ConvertRecord(string name, ISyncRecordReader<object?> reader) => reader.Read().ToDictionary();

    public object? ConvertTable(string name, ISyncTableReader<object?> reader)
    {
        var rows = new List<object?>();
        while (reader.Read())
            rows.Add(reader.Columns.Select((column, ordinal) => KeyValuePair.Create(column.Name, reader.GetNextValue(ordinal))).ToDictionary());
        return rows;
    }
}
