/*
 * Builds a Dictionary from name/value pairs in input order, presizing it when the input is a
 * collection; a repeated name makes Add throw ArgumentException.
 */
using System.Collections.Generic;

namespace Engine.Parser.Converters.V0;

internal class DictionaryConverter<TData> : IDataDictionaryConverter<Dictionary<string, TData>, TData>
{
    public Dictionary<string, TData> Convert(IEnumerable<(string Name, TData Value)> members)
    {
        Dictionary<string, TData> result = members is ICollection<(string, TData)> coll ? new(coll.Count) : [];
        foreach ((var name, var value) in members)
        {
            result.Add(name, value);
        }
        return result;
    }
}
