/*
 * Builds scripting runtime Values from data the parser reads, implementing both the synchronous
 * and asynchronous converter interfaces. Scalars map directly, and missing nullable inputs become
 * Null. Binaries become references into treasure storage through one shared adapter. Sequences,
 * tables and records are read in full and buffered before the Value is built, and missing elements
 * inside them are replaced with Null. Tables become a sequence of records keyed by column name.
 */
using Engine.Scripting2.Runtime;

namespace Client.Core;

public class ValueDataReaderConverter : Engine.Parser.Converters.IDataReaderConverter<Value>, Engine.Parser.Converters.ISyncDataReaderConverter<Value>
{
    /// <summary>
    /// Built once from the treasurer and passed to every binary Value this converter creates.
    /// </summary>
    private readonly ElbeRix.Flow.Engine.Scripting.StorageToReadonlyTreasureAdapter _adapter;

    public ValueDataReaderConverter(ElbeRix.Flow.Engine.Runtime.Data.IReadonlyTreasurer readonlyTreasurer)
    {
        _adapter = new(readonlyTreasurer);
    }

    #region --- Sync ---

    public Value ConvertNull(string name) => ValueFactory.Instance.Null();
    public Value ConvertString(string name, string value) => ValueFactory.Instance.Text(value);
    public Value ConvertNumber(string name, decimal? value) => value.HasValue ? ValueFactory.Instance.Number(value.Value) : ValueFactory.Instance.Null();
    public Value ConvertDateTimeOffset(string name, DateTimeOffset? value) => value.HasValue ? ValueFactory.Instance.DateTime(value.Value) : ValueFactory.Instance.Null();
    public Value ConvertDateTime(string name, DateTime? value) => value.HasValue ? ValueFactory.Instance.DateTime(value.Value) : ValueFactory.Instance.Null();
    public Value ConvertBoolean(string name, bool? value) => value.HasValue ? ValueFactory.Instance.Boolean(value.Value) : ValueFactory.Instance.Null();
    public Value ConvertBinary(string name, string value)
    {
        // Only a non-empty string that parses as a Guid counts as a stored reference; anything
        // else yields Null instead of an error.
        if (string.IsNullOrEmpty(value) || !Guid.TryParse(value, out _))
        {
            return ValueFactory.Instance.Null();
        }

        return ValueFactory.Instance.Binary(_adapter, new StorageEntryId(value), 0);
    }

    /// <summary>
    /// A reader that returns no reference passes null on, which the check above turns into Null.
    /// </summary>
    public Value ConvertBinary(string name, Engine.Parser.Readers.IBinaryReader reader) => ConvertBinary(name, reader.Read()?.Reference);

    public Value ConvertSequence(string name, Engine.Parser.Readers.ISyncSequenceReader<Value> reader)
    {
        var data = reader.Read();
        if (data is null)
            return ValueFactory.Instance.Null();

        return ValueFactory.Instance.Sequence([.. data.Select(value => value ?? ValueFactory.Instance.Null())]);
    }

    public Value ConvertTable(string name, Engine.Parser.Readers.ISyncTableReader<Value> reader)
    {
        var sequence = new List<Value>();
        while (reader.Read())
        {
            // Columns are read in order for each row; a repeated column name overwrites the
            // earlier cell through the indexer assignment.
            var currentRow = new Dictionary<string, Value>(reader.Columns.Count);
            for (var i = 0; i < reader.Columns.Count; i++)
            {
                var propName = reader.Columns[i].Item1;
                currentRow[propName] = reader.GetNextValue(i) ?? ValueFactory.Instance.Null();
            }
            sequence.Add(ValueFactory.Instance.Record(currentRow));
        }

        return ValueFactory.Instance.Sequence(sequence);
    }

    public Value ConvertRecord(string name, Engine.Parser.Readers.ISyncRecordReader<Value> reader)
    {
        // ToDictionary throws on a duplicate key, whereas the table path keeps the last value.
        return ValueFactory.Instance.Record(reader.Read().ToDictionary(pair => pair.Key, pair => pair.Value ?? ValueFactory.Instance.Null()));
    }

    #endregion

    #region --- Async ---
    public async ValueTask<Value> ConvertSequenceAsync(string name, Engine.Parser.Readers.ISequenceReader<Value> reader)
    {
        var data = reader.ReadAsync();
        // A reader returning no stream gives Null, not an empty sequence.
        if (data is null)
            return ValueFactory.Instance.Null();

        // As in the sync version, null elements are replaced with Null values, and the whole
        // sequence is buffered into a list.
        return ValueFactory.Instance.Sequence([.. (await data.ToListAsync()).Select(value => value ?? ValueFactory.Instance.Null())]);
    }

    public async ValueTask<Value> ConvertTableAsync(string name, Engine.Parser.Readers.ITableReader<Value> reader)
    {
        var sequence = new List<Value>();
        // Rows are advanced synchronously; only the cell values are awaited, and this converter is
        // handed to the reader for each cell.
        while (reader.Read())
        {
            var currentRow = new Dictionary<string, Value>(reader.Columns.Count);
            for (var i = 0; i < reader.Columns.Count; i++)
            {
                var propName = reader.Columns[i].Item1;
                currentRow[propName] = await reader.GetNextValueAsync(this, i) ?? ValueFactory.Instance.Null();
            }
            sequence.Add(ValueFactory.Instance.Record(currentRow));
        }

        return ValueFactory.Instance.Sequence(sequence);
    }

    public async ValueTask<Value> ConvertRecordAsync(string name, Engine.Parser.Readers.IRecordReader<Value> reader)
    {
        // All pairs are buffered before the record is created.
        return ValueFactory.Instance.Record(await reader.ReadAsync().ToDictionaryAsync(pair => pair.Key, pair => pair.Value ?? ValueFactory.Instance.Null()));
    }
    #endregion
}
