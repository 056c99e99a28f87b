/*
 * Turns any string into a 40-character hex storage key. Strings that already are 40 hex digits
 * pass through unchanged; all other strings are UTF-8 encoded and hashed with SHA-1.
 */
namespace Client.Core;

public static class StringExtensions
{
    public static string ToSafeStorageKey(this string value)
    {
        if (value.Length == 40 && IsHexString(value.AsSpan()))
        {
            return value;
        }

        int maxBytes = System.Text.Encoding.UTF8.GetMaxByteCount(value.Length);

        // GetMaxByteCount is (length+1)*3, so strings of up to 169 characters fit the 512-byte
        // stack buffer, and longer ones use the heap.
        Span<byte> bytesSpan = maxBytes <= 512
            ? stackalloc byte[512]
            : new byte[maxBytes];

        int byteCount = System.Text.Encoding.UTF8.GetBytes(value.AsSpan(), bytesSpan);

        Span<byte> hashBytes = stackalloc byte[20];
        System.Security.Cryptography.SHA1.HashData(bytesSpan[..byteCount], hashBytes);
        return Convert.ToHexString(hashBytes);
    }

    private static bool IsHexString(ReadOnlySpan<char> span)
    {
        foreach (var c in span)
        {
            if (!char.IsAsciiHexDigit(c))
            {
                return false;
            }
        }

        return true;
    }
}
