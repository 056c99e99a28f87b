/*
 * Chooses the engine parser version from a list of content type strings, each expected in the form
 * "application/vnd.flowdata; version=<n>". It keeps the highest defined enum version not above the
 * allowed maximum. It throws when every parseable version is newer than the client supports, when
 * none maps to a known version, or when the pick falls below the minimum. Both bounds default to
 * the smallest and largest enum values.
 */
using Engine.Parser;

namespace Client.Core;

public static class EngineVersionResolver
{
    private static readonly EngineParserVersion MinSupportedVersion = Enum.GetValues<EngineParserVersion>().Min();

    private static readonly EngineParserVersion MaxSupportedVersion = Enum.GetValues<EngineParserVersion>().Max();

    public static EngineParserVersion ResolveEngineParserVersion(
        IReadOnlyList<string> contentTypesWithVersion,
        EngineParserVersion? minSupportedVersion = null, 
        EngineParserVersion? maxSupportedVersion = null)
    {
        minSupportedVersion ??= MinSupportedVersion;
        maxSupportedVersion ??= MaxSupportedVersion;

        // Only the first entry is checked for emptiness; an empty list or an empty first entry
        // returns Unknown instead of throwing.
        if (contentTypesWithVersion.Count == 0 || string.IsNullOrEmpty(contentTypesWithVersion[0]))
        {
            return EngineParserVersion.Unknown;
        }

        var pickedVersion = EngineParserVersion.Unknown;
        var foundKnownVersion = false;
        // This starts true so that a list with no parseable version at all ends in the
        // client-outdated error.
        var foundNewerContentType = true;
        
        foreach (var contentTypeWithVersion in contentTypesWithVersion)
        {
            if (!TryExtractNumericVersion(contentTypeWithVersion, out var val)) continue;

            // Numbers outside the enum are skipped, but one at or below the maximum still shows
            // that the client is not behind.
            if (!Enum.IsDefined(typeof(EngineParserVersion), val))
            {
                if (val <= (int)maxSupportedVersion.Value) 
                    foundNewerContentType = false; // we know this version, it just isn't officially released yet
                continue;
            }

            if (val > (int)maxSupportedVersion.Value) continue;
            
            foundNewerContentType = false;
            // The string is parsed again through VersionParser, and only defined enum results
            // count toward the maximum; for example, defined values 2 and 3 under a maximum of 3
            // pick 3.
            if (VersionParser.Instance.TryParse(contentTypeWithVersion, out var version) && 
                version != null && Enum.IsDefined(typeof(EngineParserVersion), version))
            {
                foundKnownVersion = true;
                pickedVersion = (EngineParserVersion)Math.Max((int)pickedVersion, (int)version);
            }
        }

        if (foundNewerContentType)
        {
            throw new InvalidOperationException("Client is outdated and must be updated.");
        }
        
        if (!foundKnownVersion)
        {
            throw new InvalidOperationException("Agent is outdated and must be updated, please contact your system administrator.");
        }
        
        if (pickedVersion < minSupportedVersion)
        {
            throw new InvalidOperationException("Agent is outdated and must be updated, please contact your system administrator.");
        }

        return pickedVersion;
    }
    
    private static bool TryExtractNumericVersion(
        string contentType,
        out int version)
    {
        if (string.IsNullOrWhiteSpace(contentType))
        {
            version = 0;
            return false;
        }

        var parts = contentType
            .Split([';', '='], StringSplitOptions.RemoveEmptyEntries)
            .Select(p => p.Trim())
            .ToArray();

        // Expected shape:
        // [ "application/vnd.flowdata", "version", "<numeric>" ]
        if (parts is
            [
                "application/vnd.flowdata",
                "version",
                _
            ] &&
            int.TryParse(parts[2], out version)) return true;

        version = 0;
        return false;
    }
}
