namespace Engine.Parser;

/// <summary>
/// The values are set explicitly so that reordering the members never renumbers them.
/// </summary>
public enum EngineParserVersion
{
    V0 = 0,
    V1 = 1,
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
