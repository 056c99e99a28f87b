/*
 * Creates the JSON writer for a parser version, V1 by default; the version is also passed into the
 * writer, which reports it as its content type, and unknown versions throw.
 */
using Engine.Parser.Writers;

namespace Engine.Parser;

public static class WriterFactory
{
    public static IWriter<TData> CreateWriter<TData>(
        IDataWriterConverterFactory<TData> dataWriterConverterFactory,
        EngineParserVersion version = EngineParserVersion.V1) =>
        version switch
        {
            EngineParserVersion.V0 => new JsonDataWriter<TData>(dataWriterConverterFactory.Create(version), version),
            EngineParserVersion.V1 => new JsonDataWriterV1<TData>(dataWriterConverterFactory.Create(version), version),
            _ => throw new NotSupportedException($"Version '{version}' is not supported.")
        };
}
