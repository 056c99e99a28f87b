using System.Reflection;

namespace Client.Web.Component.Svgs;

public partial class Svgs
{
    /// <summary>
    /// The icon art is not part of the project: every name in <see cref="SvgIcons"/> gets the same
    /// plain placeholder, a rounded square drawn in black so that callers can recolour it.
    /// </summary>
    private static readonly SvgIconData Placeholder = new("0 0 24 24", @"<rect x=""4"" y=""4"" width=""16"" height=""16"" rx=""3"" fill=""black""/>", true);

    public Svgs()
    {
        Icons = typeof(SvgIcons).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(field => field.IsLiteral)
            .ToDictionary(field => (string)field.GetRawConstantValue()!, _ => Placeholder);
    }
}
