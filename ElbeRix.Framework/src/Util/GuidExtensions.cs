namespace ElbeRix.Framework.Util;

/// <summary>
/// The short form of a GUID: its 16 bytes in URL- and file-name-safe base64 without padding, 22
/// characters.
/// </summary>
public static class GuidExtensions
{
    private const int ClippedLength = 8;

    public static string ToShortGuid(this Guid guid) =>
        Convert.ToBase64String(guid.ToByteArray()).Replace('/', '_').Replace('+', '-')[..22];

    /// <summary>
    /// The first characters of the short form, for names that must stay short, such as nested
    /// folders. It cannot be parsed back.
    /// </summary>
    public static string ToClippedShortGuid(this Guid guid) => guid.ToShortGuid()[..ClippedLength];

    public static Guid ParseShortGuid(this string shortGuid) =>
        new(Convert.FromBase64String(shortGuid.Replace('_', '/').Replace('-', '+') + "=="));

    /// <summary>
    /// The 36-character form with hyphens and no braces.
    /// </summary>
    public static string ToHyphenatedString(this Guid guid) => guid.ToString("D");
}
