/*
 * Holds the camel-cased JSON property names of BinaryReference, derived from its member names so
 * that "ExpiresAt" becomes "expiresAt".
 */
namespace Engine.Parser;

public static class StaticProperties
{
    /// <summary>
    /// Lowercases only the first character; a one-character string is lowercased whole.
    /// </summary>
    static string ToCamelCase(this string str)
    {
        if (string.IsNullOrEmpty(str) || str.Length <= 1)
        {
            return str.ToLowerInvariant();
        }

        return char.ToLowerInvariant(str[0]) + str[1..];
    }

    public static readonly string ReferencePropertyName = nameof(Readers.BinaryReference.Reference).ToCamelCase();
    public static readonly string ExpiresAtPropertyName = nameof(Readers.BinaryReference.ExpiresAt).ToCamelCase();
}
