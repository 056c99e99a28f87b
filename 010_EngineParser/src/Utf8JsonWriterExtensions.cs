using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace Engine.Parser;

internal static class Utf8JsonWriterExtensions
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void WriteNullableNumber(this Utf8JsonWriter writer, decimal? value)
    {
        if (value.HasValue)
        {
            writer.WriteNumberValue(value.Value);
        }
        else
        {
            writer.WriteNullValue();
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void WriteNullableDateTime(this Utf8JsonWriter writer, DateTime? value)
    {
        if (value.HasValue)
        {
            // The "o" format keeps the DateTime Kind, so a Local value carries its offset and an
            // Unspecified one carries none.
            writer.WriteStringValue(value.Value.ToString("o", CultureInfo.InvariantCulture));
        }
        else
        {
            writer.WriteNullValue();
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void WriteNullableDateTimeOffsetV0(this Utf8JsonWriter writer, DateTimeOffset? value)
    {
        // V0 drops the offset by writing only the DateTime part, so 10:00+02:00 is written as
        // 10:00 with no zone.
        WriteNullableDateTime(writer, value?.DateTime);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void WriteNullableDateTimeOffsetV1(this Utf8JsonWriter writer, DateTimeOffset? value)
    {
        if (value.HasValue)
        {
            // V1 keeps the offset, for example 2024-01-01T10:00:00.0000000+02:00.
            writer.WriteStringValue(value.Value.ToString("o", CultureInfo.InvariantCulture));
        }
        else
        {
            writer.WriteNullValue();
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void WriteNullableBoolean(this Utf8JsonWriter writer, bool? value)
    {
        if (value.HasValue)
        {
            writer.WriteBooleanValue(value.Value);
        }
        else
        {
            writer.WriteNullValue();
        }
    }
}
