/*
 * Factory that chooses the dictionary converter for a given parser version.
 */
using Engine.Parser.Converters.V0;

namespace Engine.Parser
{
    public interface IDataDictionaryConverterFactory<out TDictionary, TData>
    {
        IDataDictionaryConverter<TDictionary, TData> Create(EngineParserVersion version);
    }
}
