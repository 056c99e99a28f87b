using Engine.Parser.Readers;
using System;
using System.Threading.Tasks;

namespace Engine.Parser.Converters;

/// <summary>
/// Converts data from the parsed input into .NET values
/// </summary>
/// <typeparam name="T">The type of data to convert to.</typeparam>
public interface IDataReaderConverter<T>
{
    /// <summary>
    /// A null scalar argument stands for a JSON null. Nested values are handed over as readers and
    /// are converted asynchronously.
    /// </summary>
    T ConvertNull(string name);
    T ConvertString(string name, string? value);
    T ConvertNumber(string name, decimal? value);
    T ConvertDateTime(string name, DateTime? value);
    T ConvertDateTimeOffset(string name, DateTimeOffset? value);
    T ConvertBoolean(string name, bool? value);
    /// <summary>
    /// This overload gets a binary cell given inline as a string; the IBinaryReader overload gets
    /// the object form.
    /// </summary>
    T ConvertBinary(string name, string value);
    T ConvertBinary(string name, IBinaryReader reader);
    ValueTask<T> ConvertSequenceAsync(string name, ISequenceReader<T> reader);
    ValueTask<T> ConvertTableAsync(string name, ITableReader<T> reader);
    ValueTask<T> ConvertRecordAsync(string name, IRecordReader<T> reader);
}
