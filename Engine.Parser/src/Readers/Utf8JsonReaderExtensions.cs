/*
 * Guard checks for System.Text.Json's Utf8JsonReader that compare the current token type, and
 * optionally its text against UTF-8 bytes. They throw InvalidDataException on a mismatch.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace Engine.Parser.Readers;

internal static class Utf8JsonReaderExtensions
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void ValidateTypeAndValue(this ref Utf8JsonReader reader, JsonTokenType token,
        ReadOnlySpan<byte> utf8Value, string error)
    {
        // The type check runs first, so ValueTextEquals is only reached when the token kind
        // already matches.
        if (reader.TokenType != token || !reader.ValueTextEquals(utf8Value))
        {
            ThrowInvalidData(error);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void ValidateType(this ref Utf8JsonReader reader, JsonTokenType expected)
    {
        if (reader.TokenType != expected)
        {
            ThrowUnexpectedToken(expected, reader.TokenType);
        }
    }

    /// <summary>
    /// Throwing from a separate non-inlined method keeps the inlined guards small at each call
    /// site.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void ThrowInvalidData(string error)
    {
        throw new InvalidDataException(error);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void ThrowUnexpectedToken(JsonTokenType expected, JsonTokenType actual)
    {
        throw new InvalidDataException($"Expected {expected}, found: {actual}");
    }
}
