namespace Engine.Parser;

/// <summary>
/// The values are set explicitly so that reordering the members never renumbers them.
/// </summary>
public enum EngineParserVersion
{
    V0 = 0,
    V1 = 1,

    /// <summary>
    /// No version was negotiated; it sorts below every version the parser knows.
    /// </summary>
    Unknown = -1,

    /// <summary>
    /// The names that callers know the parser's versions by.
    /// </summary>
    Initial = V0,
    InitialVersion = V0,
    StringTemplateAdded = V1,
}

public static class VersionConstants
{
    /// <summary>
    /// V0 is the base format and V1 is the newest one.
    /// </summary>
    public const EngineParserVersion LatestVersion = EngineParserVersion.V1;
    public const EngineParserVersion BaseVersion = EngineParserVersion.V0;
    public const string ContentType = "application/vnd.flowdata";
    public const string Version = "version";
}
