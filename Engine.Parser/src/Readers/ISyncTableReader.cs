using Engine.Parser.Converters;
using System.Collections.Generic;

namespace Engine.Parser.Readers;

/// <summary>
/// Reader of a table in rows
/// </summary>
/// <typeparam name="T">The type of the values in columns of a row</typeparam>
public interface ISyncTableReader<out T>
{
    IReadOnlyList<(string Name, FieldType Type)> Columns { get; }

    /// <summary>
    /// Call Read and check that it returned true before calling GetNextValue; ordinal indexes
    /// Columns.
    /// </summary>
    bool Read();

    T GetNextValue(int ordinal);
}
