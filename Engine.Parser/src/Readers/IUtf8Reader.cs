/*
 * Reads a dictionary from UTF-8 JSON, either contiguous or multi-segment.
 */
using System;
using System.Buffers;

namespace Engine.Parser.Readers;

public interface IUtf8Reader<out TDictionary>
{
    TDictionary Read(ReadOnlySpan<byte> utf8Json);
    TDictionary Read(ReadOnlySequence<byte> utf8Json);
}
