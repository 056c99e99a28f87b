/*
 * Holds the UTF-8 byte forms of the JSON property names used in value envelopes, tables and binary
 * references, for writer calls that take byte spans.
 */
namespace Engine.Parser;

internal static class Utf8PropertyNames
{
    public static ReadOnlySpan<byte> Name => "name"u8;
    public static ReadOnlySpan<byte> Type => "type"u8;
    public static ReadOnlySpan<byte> Value => "value"u8;
    public static ReadOnlySpan<byte> Headers => "headers"u8;
    public static ReadOnlySpan<byte> Rows => "rows"u8;
    public static ReadOnlySpan<byte> Reference => "reference"u8;
    public static ReadOnlySpan<byte> ExpiresAt => "expiresAt"u8;
}
