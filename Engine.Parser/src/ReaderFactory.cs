/*
 * Picks the Newtonsoft-based dictionary reader for a parser version and builds both of its
 * converters from the given factories with that same version. V0 and V1 each get their own reader
 * class; any other version throws NotSupportedException, so a new version needs a new case here.
 */
using Engine.Parser.Readers;
using Engine.Parser.Readers.V0;
using Engine.Parser.Readers.V1;

namespace Engine.Parser;

public static class ReaderFactory
{
    public static IReader<TDictionary> CreateReader<TDictionary, TData>(
        IDataDictionaryConverterFactory<TDictionary, TData> dictionaryConverterFactory,
        IDataReaderConverterFactory<TData> dataReaderConverterFactory,
        EngineParserVersion version) =>
        version switch
        {
            EngineParserVersion.V0 => new DictionaryReader<TDictionary, TData>(
                                                            dictionaryConverterFactory.Create(version),
                                                            dataReaderConverterFactory.Create(version)),
            EngineParserVersion.V1 => new DictionaryReaderV1<TDictionary, TData>(
                                                            dictionaryConverterFactory.Create(version),
                                                            dataReaderConverterFactory.Create(version)),
            _ => throw new NotSupportedException($"Version '{version}' is not supported.")
        };
}
