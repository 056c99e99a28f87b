/*
 * Lists the type tags written in the "type" property of each serialized value, once as string
 * constants and once as UTF-8 byte spans for code that works on raw bytes. Each pair must spell
 * the same tag, or the text-based and byte-based code would disagree about a value's kind.
 */
namespace Engine.Parser;

internal static class Types
{
    public const string Table = "table";
    public const string String = "string";
    public const string Number = "number";
    public const string Boolean = "boolean";
    public const string DateTime = "datetime";
    public const string Record = "record";
    public const string Binary = "binary";
    public const string Null = "null";
    public const string Sequence = "sequence";

    public static ReadOnlySpan<byte> TableUtf8 => "table"u8;
    public static ReadOnlySpan<byte> StringUtf8 => "string"u8;
    public static ReadOnlySpan<byte> NumberUtf8 => "number"u8;
    public static ReadOnlySpan<byte> BooleanUtf8 => "boolean"u8;
    public static ReadOnlySpan<byte> DateTimeUtf8 => "datetime"u8;
    public static ReadOnlySpan<byte> RecordUtf8 => "record"u8;
    public static ReadOnlySpan<byte> BinaryUtf8 => "binary"u8;
    public static ReadOnlySpan<byte> NullUtf8 => "null"u8;
    public static ReadOnlySpan<byte> SequenceUtf8 => "sequence"u8;
}
