/*
 * Shared EnumParser for EngineParserVersion that falls back to V0 when no version is given.
 */
namespace Engine.Parser;

public class VersionParser : EnumParser<EngineParserVersion>
{
    internal VersionParser()
        : base(EngineParserVersion.V0)
    {
    }

    public static VersionParser Instance { get; } = new();
}
