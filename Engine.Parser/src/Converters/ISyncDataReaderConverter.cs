using Engine.Parser.Readers;
using System;

namespace Engine.Parser.Converters;

/// <summary>
/// Converts data from the parsed input synchronously into .NET values
/// </summary>
/// <typeparam name="T">The type of data to convert to.</typeparam>
public interface ISyncDataReaderConverter<T>
{
    /// <summary>
    /// Synchronous counterpart of IDataReaderConverter. Nested readers passed here by
    /// TableReaderStjV0 already hold their converted values.
    /// </summary>
    T ConvertNull(string name);
    T ConvertString(string name, string? value);
    T ConvertNumber(string name, decimal? value);
    T ConvertDateTime(string name, DateTime? value);
    T ConvertDateTimeOffset(string name, DateTimeOffset? value);
    T ConvertBoolean(string name, bool? value);
    T ConvertBinary(string name, string value);
    T ConvertBinary(string name, IBinaryReader reader);
    T ConvertSequence(string name, ISyncSequenceReader<T> reader);
    T ConvertTable(string name, ISyncTableReader<T> reader);
    T ConvertRecord(string name, ISyncRecordReader<T> reader);
}
