/*
 * Gives callers a converter factory for string-keyed TData dictionaries; whatever version is
 * requested, it returns a new V0 DictionaryConverter.
 */
using Engine.Parser.Converters.V0;

namespace Engine.Parser;

public static class DefaultDataDictionaryConverterFactory
{
    public static IDataDictionaryConverterFactory<Dictionary<string, TData>, TData> Create<TData>() =>
        new DefaultDataDictionaryConverterFactory<TData>();
}

internal class DefaultDataDictionaryConverterFactory<TData> : IDataDictionaryConverterFactory<Dictionary<string, TData>, TData>
{
    public IDataDictionaryConverter<Dictionary<string, TData>, TData> Create(EngineParserVersion version) =>
        new DictionaryConverter<TData>();
}
