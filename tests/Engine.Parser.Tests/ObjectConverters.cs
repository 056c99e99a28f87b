/*
 * Converts flowdata to and from the tests' plain-object model, with one stateless class serving as
 * writer converter, synchronous and asynchronous reader converter, and the factory for each.
 * Writing goes through Switch, which picks a callback by the runtime type of the value. Reading
 * builds values back: scalars as themselves, binaries as a BinaryReference or whatever the binary
 * reader returns, records and sequences as lists, and tables as a Table of column definitions and
 * row arrays.
 */
using Engine.Parser.Converters;
using Engine.Parser.Readers;

namespace Engine.Parser.Tests;

/// <summary>A table value of the tests' plain data model.</summary>
public sealed record Table((string Name, FieldType Type)[] Columns, object?[][] Rows);

/// <summary>
/// The tests' own data model for flowdata: null, string, decimal, DateTime, DateTimeOffset, bool,
/// BinaryReference, Table, records as name-value lists and sequences as lists.
/// </summary>
public sealed class ObjectConverters : IDataWriterConverterFactory<object?>, ISyncDataReaderConverterFactory<object?>,
    IDataReaderConverterFactory<object?>, IDataWriterConverter<object?>, ISyncDataReaderConverter<object?>,
    IDataReaderConverter<object?>
{
    /// <summary>
    /// Each factory returns this same instance whatever the version, which works because the class
    /// has no fields.
    /// </summary>
    IDataWriterConverter<object?> IDataWriterConverterFactory<object?>.Create(EngineParserVersion version) => this;
    ISyncDataReaderConverter<object?> ISyncDataReaderConverterFactory<object?>.Create(EngineParserVersion version) => this;
    IDataReaderConverter<object?> IDataReaderConverterFactory<object?>.Create(EngineParserVersion version) => this;

    public async ValueTask Switch(object? value, Action onNull, Action<string?> onString, Action<decimal?> onNumber,
        Action<DateTime?> onDateTime, Action<DateTimeOffset?> onDateTimeOffset, Action<bool?> onBoolean,
        Action<BinaryReference> onBinary, Func<IEnumerable<object?>, ValueTask> onSequence,
        Func<IEnumerable<KeyValuePair<string, object?>>, ValueTask> onRecord,
        Func<IEnumerable<(string Name, FieldType Type)>, Func<IAsyncEnumerable<IEnumerable<object?>>>, ValueTask> onTable)
    {
        // Numbers must be decimal: an int or double matches no case, so no callback runs and the
        // call completes silently.
        switch (value)
        {
            case null: onNull(); break;
            case string text: onString(text); break;
            case decimal number: onNumber(number); break;
            case DateTime date: onDateTime(date); break;
            case DateTimeOffset date: onDateTimeOffset(date); break;
            case bool flag: onBoolean(flag); break;
            case BinaryReference binary: onBinary(binary); break;
            // The rows are handed over through a function so the writer can enumerate them as an
            // async stream; each object?[] row is itself a sequence of values.
            case Table table: await onTable(table.Columns, () => table.Rows.ToAsyncEnumerable()); break;
            case IEnumerable<KeyValuePair<string, object?>> record: await onRecord(record); break;
            case IEnumerable<object?> sequence: await onSequence(sequence); break;
        }
    }

    public object? ConvertNull(string name) => null;
    public object? ConvertString(string name, string? value) => value;
    public object? ConvertNumber(string name, decimal? value) => value;
    public object? ConvertDateTime(string name, DateTime? value) => value;
    public object? ConvertDateTimeOffset(string name, DateTimeOffset? value) => value;
    public object? ConvertBoolean(string name, bool? value) => value;
    /// <summary>
    /// A binary given as a string becomes a BinaryReference around that string.
    /// </summary>
    public object? ConvertBinary(string name, string value) => new BinaryReference(value);
    public object? ConvertBinary(string name, IBinaryReader reader) => reader.Read();
    /// <summary>
    /// The reader's items are materialized into a list.
    /// </summary>
    public object? ConvertSequence(string name, ISyncSequenceReader<object?> reader) => reader.Read().ToList();
    public object? ConvertRecord(string name, ISyncRecordReader<object?> reader) => reader.Read().ToList();

    public object? ConvertTable(string name, ISyncTableReader<object?> reader)
    {
        var rows = new List<object?[]>();
        // Read moves to the next row and returns false at the end; Select passes each column
        // index, so three columns call GetNextValue with 0, 1 and 2 in order.
        while (reader.Read())
            rows.Add(Enumerable.Range(0, reader.Columns.Count).Select(reader.GetNextValue).ToArray());
        return new Table(reader.Columns.ToArray(), rows.ToArray());
    }

    public async ValueTask<object?> ConvertSequenceAsync(string name, ISequenceReader<object?> reader) =>
        await reader.ReadAsync().ToListAsync();

    public async ValueTask<object?> ConvertRecordAsync(string name, IRecordReader<object?> reader) =>
        await reader.ReadAsync().ToListAsync();

    /// <summary>
    /// Like ConvertTable but each cell is awaited in column order, and this converter is passed
    /// along so nested values are converted by the same class.
    /// </summary>
    public async ValueTask<object?> ConvertTableAsync(string name, ITableReader<object?> reader)
    {
        var rows = new List<object?[]>();
        while (reader.Read())
        {
            var row = new object?[reader.Columns.Count];
            for (var i = 0; i < row.Length; i++)
                row[i] = await reader.GetNextValueAsync(this, i);
            rows.Add(row);
        }
        return new Table(reader.Columns.ToArray(), rows.ToArray());
    }
}
