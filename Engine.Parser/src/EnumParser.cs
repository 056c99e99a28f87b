/*
 * Maps content-type strings of the form application/vnd.flowdata;version=N to members of an enum
 * and back, and lists the content types to advertise, falling back to a base version when none is
 * given.
 */
namespace Engine.Parser;

public class EnumParser<TEnum>
    where TEnum : struct, Enum
{
    private readonly TEnum _baseVersion;

    internal EnumParser(TEnum baseVersion)
    {
        _baseVersion = baseVersion;
    }

    public static EnumParser<TEnum> Create(TEnum baseVersion) =>
        new(baseVersion);

    public bool TryParse(string? contentTypeWithVersion, out TEnum? versionEnumerator)
    {
        // A missing or blank header is not an error: it selects the base version.
        if (string.IsNullOrWhiteSpace(contentTypeWithVersion))
        {
            versionEnumerator = _baseVersion;
            return true;
        }

        versionEnumerator = null;
        // Splitting on both separators and trimming turns "application/vnd.flowdata; version=1"
        // into three parts: the media type, "version" and "1"; any other shape fails.
        var parts = contentTypeWithVersion.Split([';', '='], StringSplitOptions.RemoveEmptyEntries)
            .Select(p => p.Trim())
            .ToArray();

        if (parts.Length != 3)
        {
            return false;
        }

        if (parts[0] != "application/vnd.flowdata"
            || parts[1] != "version")
        {
            return false;
        }

        // Enum.TryParse accepts either a member name or a number, and IsDefined then rejects
        // numbers that match no member of the enum.
        if (!Enum.TryParse(parts[2], out TEnum version) || !Enum.IsDefined(version))
        {
            return false;
        }

        versionEnumerator = version;
        return true;
    }

    public string ToContentType(TEnum version) =>
        $"application/vnd.flowdata;version={Convert.ToInt32(version)}";

    /// <summary>
    /// Returns up to four content types: the three highest versions by integer value plus the base
    /// version, deduplicated when the base is already among them.
    /// </summary>
    public IReadOnlyCollection<string> ToSupportedVersions() =>
        Enum.GetValues<TEnum>()
            .OrderByDescending(v => Convert.ToInt32(v))
            .Take(3)
            .Append(_baseVersion)
            .Distinct()
            .Select(ToContentType)
            .ToArray();
}
