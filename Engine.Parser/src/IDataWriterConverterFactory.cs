/*
 * Factory that chooses the writer converter for each parser version.
 */
using Engine.Parser.Converters;

namespace Engine.Parser;

public interface IDataWriterConverterFactory<TData>
{
    IDataWriterConverter<TData> Create(EngineParserVersion version);
}
