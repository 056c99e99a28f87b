/*
 * Chooses the System.Text.Json dictionary reader for a parser version, creating its dictionary
 * converter and its synchronous data converter with that same version. It mirrors ReaderFactory's
 * switch: V0 and V1 each have their own reader class, and every other version throws
 * NotSupportedException.
 */
using Engine.Parser.Readers;
using Engine.Parser.Readers.Stj.V0;
using Engine.Parser.Readers.Stj.V1;

namespace Engine.Parser;

public static class Utf8ReaderFactory
{
    public static IUtf8Reader<TDictionary> CreateReader<TDictionary, TData>(
        IDataDictionaryConverterFactory<TDictionary, TData> dictionaryConverterFactory,
        ISyncDataReaderConverterFactory<TData> dataReaderConverterFactory,
        EngineParserVersion version) =>
        version switch
        {
            EngineParserVersion.V0 => new DictionaryReaderStjV0<TDictionary, TData>(
                                                            dictionaryConverterFactory.Create(version),
                                                            dataReaderConverterFactory.Create(version)),
            EngineParserVersion.V1 => new DictionaryReaderStjV1<TDictionary, TData>(
                                                            dictionaryConverterFactory.Create(version),
                                                            dataReaderConverterFactory.Create(version)),
            _ => throw new NotSupportedException($"Version '{version}' is not supported.")
        };
}
