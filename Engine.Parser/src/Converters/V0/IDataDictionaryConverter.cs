using System.Collections.Generic;

namespace Engine.Parser.Converters.V0;

/// <summary>
/// Converts data from the parsed input into .NET values
/// </summary>
/// <typeparam name="TData">The type of data to convert to.</typeparam>
public interface IDataDictionaryConverter<out TDictionary, TData>
{
    /// <summary>
    /// Combines named top-level members into one dictionary. The V0 implementation throws on
    /// duplicate names.
    /// </summary>
    TDictionary Convert(IEnumerable<(string Name, TData Value)> members);
}
