using System.Collections.Generic;

namespace Engine.Parser.Readers;

/// <summary>
/// Reader of a record (key value pairs)
/// </summary>
/// <typeparam name="T">The type of the values in a record</typeparam>
public interface ISyncRecordReader<T>
{
    /// <summary>
    /// Yields the record's name-value pairs synchronously.
    /// </summary>
    IEnumerable<KeyValuePair<string, T>> Read();
}
