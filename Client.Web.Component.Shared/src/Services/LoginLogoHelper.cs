/*
 * Supplies a logo from the SVG icon library under a fixed icon name, with a style that scales it
 * to full width. GetLogo looks the name up directly, so HasLogo is how callers check that it
 * exists.
 */
using Client.Web.Component.Shared.Models;
using Client.Web.Component.Svgs;

namespace Client.Web.Component.Shared.Services;

public class LoginLogoHelper : ILoginLogoHelper
{
    private readonly Svgs.Svgs _library;
    private const string LogoIconName = "elberixflow_logo";

    public LoginLogoHelper(Svgs.Svgs library)
    {
        _library = library;
    }

    public bool HasLogo() => _library.Icons.ContainsKey(LogoIconName);

    public IconSvgInformation GetLogo() => new(_library.Icons[LogoIconName], IconComponent.Main);

    public IconSvgStyle GetStyle() => new("fill: none; width: 100%; position: relative; height: auto");
}
