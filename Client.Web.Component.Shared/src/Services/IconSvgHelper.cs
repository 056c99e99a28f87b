/*
 * Resolves a hyphenated icon name into SVG data from an icon library and builds its inline CSS
 * style. The first part names the main icon and the second an optional secondary badge. When the
 * badge exists in the library, the main icon switches to its "-bg" variant and is shifted, while
 * the badge is scaled down and moved toward the corner. Names not found in the library fall back
 * to a default icon for the main part and to no badge. Colours are written into paths flagged for
 * replacement.
 */
using Client.Web.Component.Shared.Models;
using Client.Web.Component.Svgs;
using ElbeRix.Framework.Util;
using System;

namespace Client.Web.Component.Shared.Services;

public class IconSvgHelper : IIconSvgHelper
{
    private const string FallbackIcon = "default";
    private readonly Svgs.Svgs _library;
    private readonly IColorHelper _colorHelper;

    public IconSvgHelper(Svgs.Svgs library, IColorHelper colorHelper)
    {
        _library = library;
        _colorHelper = colorHelper;
    }

    public IconSvgInformation GetIconMain(string icon, string color)
    {
        // For example, "folder-lock" gives parts ["folder", "lock"]. If "small-lock" is in the
        // library, the component becomes MainBg and resolves "folder-bg". Parts after the second
        // are ignored.
        var iconParts = string.IsNullOrWhiteSpace(icon) ? [] : icon.Split('-');
        IconComponent component = IconComponent.Main;
        if (GetSecondaryIcon(iconParts, color).IsSome())
        {
            component = IconComponent.MainBg;
        }
        return new IconSvgInformation(
            IconSvgData: GetMainIcon(iconParts, component, color),
            ComponentType: component);
    }

    public IMaybe<IconSvgInformation> GetIconSecondary(string icon, string color)
    {
        var iconParts = string.IsNullOrWhiteSpace(icon) ? [] : icon.Split('-');
        return GetSecondaryIcon(iconParts, color).Match(
            data => new IconSvgInformation(
            IconSvgData: data,
            ComponentType: IconComponent.Secondary).ToSome(),
            Actually.No<IconSvgInformation>);
    }

    public IconSvgStyle GetIconStyle(IconSvgInformation svgInformation, string color, int size = 64)
    {
        string stroke = "none";
        string transform = GetTransformStyle(svgInformation.ComponentType);
        // Stroke colour is applied only when the path markup mentions stroke. The style always
        // sets fill to none, so filled shapes take their colour from the path attributes.
        if (svgInformation.IconSvgData.Paths.Contains("stroke"))
        {
            stroke = GetRgbColorIfNotKeyWord(color);
        }
        return new IconSvgStyle($"fill: none; stroke: {stroke}; height: {size}px; width: {size}px; {transform}");
    }

    private static string GetTransformStyle(IconComponent component) => component switch
    {
        IconComponent.MainBg => "transform: translate(-5%, -5%);",
        IconComponent.Secondary => "transform: translate(20%, 20%) scale(0.5);",
        _ => string.Empty,
    };

    private static IMaybe<string> IconName(string[] iconParts, IconComponent component)
        => component switch
        {
            IconComponent.MainBg
                => IconNamePart(iconParts, component)
                .Match(iconName => (iconName + "-bg").ToSome(),
                Actually.No<string>),
            IconComponent.Secondary
                => IconNamePart(iconParts, component)
                .Match(iconName => ("small-" + iconName).ToSome(),
                Actually.No<string>),
            _ => IconNamePart(iconParts, component),
        };

    /// <summary>
    /// Main and MainBg need at least one part and Secondary needs at least two; otherwise no name
    /// results.
    /// </summary>
    private static IMaybe<string> IconNamePart(string[] iconParts, IconComponent component)
        => (component, iconParts.Length) switch
        {
            (IconComponent.Main, > 0) => iconParts[0].ToSome(),
            (IconComponent.MainBg, > 0) => iconParts[0].ToSome(),
            (IconComponent.Secondary, > 1) => iconParts[1].ToSome(),
            _ => Actually.No<string>()
        };

    /// <summary>
    /// A MainBg name missing from the library falls back to the default icon, not to the plain main
    /// icon.
    /// </summary>
    private Svgs.SvgIconData GetMainIcon(string[] iconParts, IconComponent component, string color)
            => IconName(iconParts, component)
            .Match(
               icon => !_library.Icons.ContainsKey(icon)
               ? GetIconData(FallbackIcon, color)
               : GetIconData(icon, color),
               () => GetIconData(FallbackIcon, color));

    private IMaybe<Svgs.SvgIconData> GetSecondaryIcon(string[] iconParts, string color)
            => IconName(iconParts, IconComponent.Secondary)
            .Match(icon =>
            {
                if (_library.Icons.ContainsKey(icon))
                {
                    return GetIconData(icon, color).ToSome();
                }
                IMaybe<Svgs.SvgIconData> noIcon = Actually.No<Svgs.SvgIconData>();
                return noIcon;
            },
            Actually.No<Svgs.SvgIconData>);

    private Svgs.SvgIconData GetIconData(string icon, string color)
    {
        var data = _library.Icons[icon];
        // Icons not flagged for replacement are returned as stored and keep their own colours.
        if (!data.HasFilledToReplace)
        {
            return data;
        }
        var colorValue = GetRgbColorIfNotKeyWord(color);
        // Only the literal attributes fill="black" and stroke="black" are recoloured, and the new
        // copy carries a false replacement flag.
        var paths = data.Paths.Replace(@"fill=""black""", @"fill=""" + colorValue + @"""").Replace(@"stroke=""black""", @"stroke=""" + colorValue + @"""");
        return new Svgs.SvgIconData(data.ViewBox, paths, false);
    }

    /// <summary>
    /// Web colour keywords pass through unchanged; any other value is converted by the colour
    /// helper into RGB form.
    /// </summary>
    private string GetRgbColorIfNotKeyWord(string color)
        => _colorHelper.IsWebColorKeyWord(color) ? color : _colorHelper.GetRgbColor(color);
}
