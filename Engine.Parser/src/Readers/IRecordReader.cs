using System.Collections.Generic;

namespace Engine.Parser.Readers;

/// <summary>
/// Reader of a record (key value pairs)
/// </summary>
/// <typeparam name="T">The type of the values in a record</typeparam>
public interface IRecordReader<T>
{
    /// <summary>
    /// T cannot be covariant here because KeyValuePair is a struct.
    /// </summary>
    IAsyncEnumerable<KeyValuePair<string, T>> ReadAsync();
}
