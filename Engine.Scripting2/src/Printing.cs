using System.Text.RegularExpressions;

namespace Engine.Scripting2;

/// <summary>
/// How texts and record keys are written in FlowScript, so printed values and types parse back.
/// </summary>
internal static partial class Printing
{
    public static string Quote(string text) => "'" + text.Replace("\\", "\\\\").Replace("'", "\\'") + "'";

    public static string Key(string name) =>
        IdentifierPattern().IsMatch(name) && name is not ("true" or "false" or "null") ? name : Quote(name);

    [GeneratedRegex("^[A-Za-z_][A-Za-z0-9_]*$")]
    private static partial Regex IdentifierPattern();
}
