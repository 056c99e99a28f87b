using Engine.Parser.Readers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Engine.Parser.Converters;

/// <summary>
/// Converts data into the parsed output
/// </summary>
/// <typeparam name="T">The type of data to convert from.</typeparam>
public interface IDataWriterConverter<T>
{
    /// <summary>
    /// Manages the flow of a data value and calls the relevant Func or Action delegate of the given type.
    /// </summary>
    ValueTask Switch(T value,
        Action onNull,
        Action<string?> onString,
        Action<decimal?> onNumber,
        Action<DateTime?> onDateTime,
        Action<DateTimeOffset?> onDateTimeOffset,
        Action<bool?> onBoolean,
        Action<BinaryReference> onBinary,
        Func<IEnumerable<T>, ValueTask> onSequence,
        Func<IEnumerable<KeyValuePair<string, T>>, ValueTask> onRecord,
        Func<IEnumerable<(string Name, FieldType Type)>, Func<IAsyncEnumerable<IEnumerable<T>>>, ValueTask> onTable);
}
