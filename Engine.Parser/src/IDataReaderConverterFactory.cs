/*
 * Factory that chooses the asynchronous reader converter for each parser version.
 */
using Engine.Parser.Converters;

namespace Engine.Parser;

public interface IDataReaderConverterFactory<TData>
{
    IDataReaderConverter<TData> Create(EngineParserVersion version);
}
