/*
 * Supplies Value converters for the engine parser, chosen by parser version. The reader factory
 * implements both the async and sync factory interfaces explicitly and routes each to one
 * CreateConverter, so both get a ValueDataReaderConverter built with the injected treasurer. The
 * writer factory does the same for writers. Both known versions map to the same converter type.
 */
using Engine.Parser;
using Engine.Parser.Converters;
using Engine.Scripting2.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Framework;

namespace Client.Core;

/// <summary>
/// Runtime data converter for <see cref="Value"/>
/// </summary>
public class ClientDataReaderConverterFactory(IReadonlyTreasurer readonlyTreasurer)
	: IDataReaderConverterFactory<Value>
	, ISyncDataReaderConverterFactory<Value>
{
    IDataReaderConverter<Value> IDataReaderConverterFactory<Value>.Create(EngineParserVersion version) =>
        CreateConverter(version);

    ISyncDataReaderConverter<Value> ISyncDataReaderConverterFactory<Value>.Create(EngineParserVersion version) =>
        CreateConverter(version);

    /// <summary>
    /// A version with no arm here throws ProgrammerSanityException for readers and writers alike,
    /// and its message shows the version as its integer value.
    /// </summary>
    private ValueDataReaderConverter CreateConverter(EngineParserVersion version) =>
        version switch
        {
            EngineParserVersion.InitialVersion => new ValueDataReaderConverter(readonlyTreasurer),
            EngineParserVersion.StringTemplateAdded => new ValueDataReaderConverter(readonlyTreasurer),
            _ => throw new ProgrammerSanityException($"Missing implementation for this version of the parser: {(int)version}.")
        };
}

public class ClientDataWriterConverterFactory : IDataWriterConverterFactory<Value>
{
    public IDataWriterConverter<Value> Create(EngineParserVersion version) =>
        version switch
        {
            EngineParserVersion.InitialVersion => new ValueDataWriterConverter(),
            EngineParserVersion.StringTemplateAdded => new ValueDataWriterConverter(),
            _ => throw new ProgrammerSanityException($"Missing implementation for this version of the parser: {(int)version}.")
        };
}
