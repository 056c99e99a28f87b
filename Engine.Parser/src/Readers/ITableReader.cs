using Engine.Parser.Converters;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Engine.Parser.Readers;

/// <summary>
/// Reader of a table in rows
/// </summary>
/// <typeparam name="T">The type of the values in columns of a row</typeparam>
public interface ITableReader<T>
{
    /// <summary>
    /// Unlike the synchronous reader, the converter is passed on each call here, so cells are
    /// converted on demand.
    /// </summary>
    IReadOnlyList<(string Name, FieldType Type)> Columns { get; }

    /// <summary>
    /// Read the next row, returning true if the row exists and false if not.
    /// </summary>
    bool Read();

    /// <summary>
    /// Asynchronously parse the value for the current row and the specified column.
    /// </summary>
    /// <param name="converter">The converter to use to parse the value to a .NET value.</param>
    /// <param name="ordinal">The column of the current row to get.</param>
    /// <returns>A ValueTask that completes with the parsed value.</returns>
    ValueTask<T> GetNextValueAsync(IDataReaderConverter<T> converter, int ordinal);

    /// <summary>
    /// These members are internal, so only types in this assembly can implement the interface.
    /// GetBinary is the one public typed getter.
    /// </summary>
    internal T GetNull(IDataReaderConverter<T> readerConverter, int ordinal);
    internal T GetString(IDataReaderConverter<T> readerConverter, int ordinal);
    internal T GetNumber(IDataReaderConverter<T> readerConverter, int ordinal);
    internal T GetDateTime(IDataReaderConverter<T> readerConverter, int ordinal);
    internal T GetBoolean(IDataReaderConverter<T> readerConverter, int ordinal);
    T GetBinary(IDataReaderConverter<T> readerConverter, int ordinal);
    internal ValueTask<T> GetSequenceAsync(IDataReaderConverter<T> readerConverter, int ordinal);
    internal ValueTask<T> GetTableAsync(IDataReaderConverter<T> readerConverter, int ordinal);
    internal ValueTask<T> GetRecordAsync(IDataReaderConverter<T> readerConverter, int ordinal);
}
