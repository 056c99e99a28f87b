/*
 * Maps between FieldType values and the lowercase type names used in the parsed data, in both
 * directions. It reads a name from a .NET string or from the current string token of a
 * Utf8JsonReader, and turns a FieldType back into its name. Any name or value outside the nine
 * known ones raises InvalidDataException.
 */
using System.IO;
using System.Text;
using System.Text.Json;

namespace Engine.Parser.Converters;

internal static class FieldTypeConverter
{
    /// <summary>
    /// Matching is exact and case-sensitive, so "String" falls to the default arm and throws.
    /// </summary>
    public static FieldType GetFieldType(this string value)
    {
        return value switch
        {
            "string" => FieldType.String,
            "number" => FieldType.Numeric,
            "boolean" => FieldType.Boolean,
            "datetime" => FieldType.DateTime,
            "binary" => FieldType.Binary,
            "table" => FieldType.Table,
            "record" => FieldType.Record,
            "null" => FieldType.Null,
            "sequence" => FieldType.Sequence,
            _ => throw new InvalidDataException("Unknown data type " + value),
        };
    }
    /// <summary>
    /// Get FieldType from UTF8JsonReader
    /// </summary>
    /// <param name="reader">The UTF8JsonReader instance from which to get the value. Advance to the string token to be used to get the FieldType value.</param>
    /// <returns>The fieldtype in the value of the current token</returns>
    /// <exception cref="InvalidDataException">Unknown data type</exception>
    public static FieldType GetFieldType(ref Utf8JsonReader reader)
    {
        // ValueTextEquals compares the token's unescaped UTF-8 bytes with each constant in turn
        // without allocating a string; it throws unless the reader sits on a string or
        // property-name token.
        if (reader.ValueTextEquals(Types.StringUtf8))
        {
            return FieldType.String;
        }
        if (reader.ValueTextEquals(Types.NumberUtf8))
        {
            return FieldType.Numeric;
        }
        if (reader.ValueTextEquals(Types.BooleanUtf8))
        {
            return FieldType.Boolean;
        }
        if (reader.ValueTextEquals(Types.DateTimeUtf8))
        {
            return FieldType.DateTime;
        }
        if (reader.ValueTextEquals(Types.BinaryUtf8))
        {
            return FieldType.Binary;
        }
        if (reader.ValueTextEquals(Types.TableUtf8))
        {
            return FieldType.Table;
        }
        if (reader.ValueTextEquals(Types.RecordUtf8))
        {
            return FieldType.Record;
        }
        if (reader.ValueTextEquals(Types.NullUtf8))
        {
            return FieldType.Null;
        }
        if (reader.ValueTextEquals(Types.SequenceUtf8))
        {
            return FieldType.Sequence;
        }
        // A string is allocated only here, to put the unmatched name in the message.
        throw new InvalidDataException("Unknown data type " + reader.GetString());
    }

    /// <summary>
    /// This is the inverse of the string overload, so GetFieldType(GetVariableType(t)) returns t
    /// for each of the nine members; an undefined value such as (FieldType)42 throws.
    /// </summary>
    public static string GetVariableType(this FieldType type)
    {
        return type switch
        {
            FieldType.String => "string",
            FieldType.Numeric => "number",
            FieldType.Boolean => "boolean",
            FieldType.DateTime => "datetime",
            FieldType.Binary => "binary",
            FieldType.Table => "table",
            FieldType.Record => "record",
            FieldType.Sequence => "sequence",
            FieldType.Null => "null",
            _ => throw new InvalidDataException("Unknown field type " + type),
        };
    }
}
