/*
 * Reads one table cell by dispatching on its column's declared field type to the matching typed
 * getter on the reader, and wraps the result in a ValueTask.
 */
using System;
using System.Threading.Tasks;
using Engine.Parser.Converters;

namespace Engine.Parser.Readers;

internal static class TableReaderExtensions
{
    internal static ValueTask<T> GetAsync<T>(this ITableReader<T> reader, IDataReaderConverter<T> readerConverter,
        int ordinal)
    {
        // Only the FieldType half of the column tuple is used to choose the getter.
        var type = reader.Columns[ordinal].Item2;

        // Scalar getters return their values directly, so they are wrapped in completed
        // ValueTasks. Record, Sequence and Table cells return the reader's own ValueTask, since
        // those reads can be asynchronous. Any other enum value throws NotImplementedException.
        return type switch
        {
            FieldType.String => new ValueTask<T>(reader.GetString(readerConverter, ordinal)),
            FieldType.Numeric => new ValueTask<T>(reader.GetNumber(readerConverter, ordinal)),
            FieldType.Boolean => new ValueTask<T>(reader.GetBoolean(readerConverter, ordinal)),
            FieldType.DateTime => new ValueTask<T>(reader.GetDateTime(readerConverter, ordinal)),
            FieldType.Binary => new ValueTask<T>(reader.GetBinary(readerConverter, ordinal)),
            FieldType.Record => reader.GetRecordAsync(readerConverter, ordinal),
            FieldType.Sequence =>
                reader.GetSequenceAsync(readerConverter, ordinal),
            FieldType.Table => reader.GetTableAsync(readerConverter, ordinal),
            FieldType.Null => new ValueTask<T>(reader.GetNull(readerConverter, ordinal)),
            _ => throw new NotImplementedException("Unknown field type")
        };
    }
}
