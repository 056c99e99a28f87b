/*
 * Builds SVG icon data from an icon string and a color. The main part is always returned, the
 * secondary part only as an IMaybe, and styling defaults to size 64.
 */
using Client.Web.Component.Shared.Models;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Services;

public enum IconComponent
{
    Main,
    MainBg,
    Secondary
}

public interface IIconSvgHelper
{
    IconSvgInformation GetIconMain(string icon, string color);
    IMaybe<IconSvgInformation> GetIconSecondary(string icon, string color);
    IconSvgStyle GetIconStyle(IconSvgInformation svgInformation, string color, int size = 64);
}
