using System.Collections.Generic;

namespace Engine.Parser.Readers;

/// <summary>
/// Reader of an ordered sequence of values
/// </summary>
/// <typeparam name="T">The type of the values in a sequence</typeparam>
public interface ISequenceReader<out T>
{
    /// <summary>
    /// Yields values in their document order, asynchronously.
    /// </summary>
    IAsyncEnumerable<T> ReadAsync();
}
