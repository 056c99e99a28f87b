/*
 * Extension methods on Utf8JsonWriter that write nullable scalars, emitting JSON null when there
 * is no value, and that write the headers block of a table. Dates are written as strings in the
 * round-trip "o" format. The two DateTimeOffset variants differ: V0 drops the offset and writes
 * only the clock time, while V1 keeps it.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Engine.Parser.Converters;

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
        // value?.DateTime keeps the clock reading but discards the offset, so 10:00+02:00 is
        // written as 10:00 with no zone suffix.
        WriteNullableDateTime(writer, value?.DateTime);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void WriteNullableDateTimeOffsetV1(this Utf8JsonWriter writer, DateTimeOffset? value)
    {
        if (value.HasValue)
        {
            // Here the "o" format keeps the offset, so the string ends in, for example, +02:00.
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

    /// <summary>
    /// Writes the "headers" property of a table: one {"name", "type"} object a column, the form that
    /// the table readers expect.
    /// </summary>
    public static void WriteTableHeaders(this Utf8JsonWriter writer, IEnumerable<(string Name, FieldType Type)> columns)
    {
        // Writing a property name only works while the writer is inside an open JSON object, so
        // the caller must have started that object first.
        writer.WritePropertyName(Utf8PropertyNames.Headers);
        writer.WriteStartArray();
        foreach (var (name, type) in columns)
        {
            writer.WriteStartObject();
            writer.WriteString(Utf8PropertyNames.Name, name);
            writer.WriteString(Utf8PropertyNames.Type, type.GetVariableType());
            writer.WriteEndObject();
        }
        writer.WriteEndArray();
    }
}
