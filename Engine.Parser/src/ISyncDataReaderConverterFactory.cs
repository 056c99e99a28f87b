/*
 * Factory that chooses the synchronous reader converter for each parser version.
 */
using Engine.Parser.Converters;

namespace Engine.Parser;

public interface ISyncDataReaderConverterFactory<TData>
{
    ISyncDataReaderConverter<TData> Create(EngineParserVersion version);
}
