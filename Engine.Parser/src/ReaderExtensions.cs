/*
 * Parses strings in the round-trip "o" format into DateTimeOffset values, returning null for a
 * null string or for a Newtonsoft reader token whose value is not a string; any other text makes
 * ParseExact throw FormatException.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Engine.Parser;

public static class ReaderExtensions
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset? ReadNullableDateTimeOffset(this JsonTextReader reader) =>
        ReadNullableDateTimeOffset(reader.Value as string);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DateTimeOffset? ReadNullableDateTimeOffset(this string? value) =>
        value is not null
            ? DateTimeOffset.ParseExact(value, "o", CultureInfo.InvariantCulture, DateTimeStyles.None)
            : null;
}
