using System.Collections.Generic;

namespace Engine.Parser.Readers;

/// <summary>
/// Reader of an ordered sequence of values
/// </summary>
/// <typeparam name="T">The type of the values in a sequence</typeparam>
public interface ISyncSequenceReader<out T>
{
    /// <summary>
    /// Yields the sequence's values in document order.
    /// </summary>
    IEnumerable<T> Read();
}
