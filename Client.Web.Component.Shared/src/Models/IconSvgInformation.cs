/*
 * Records that pair SVG icon data with a component type, and hold a style string.
 */
using Client.Web.Component.Shared.Services;
using Client.Web.Component.Svgs;

namespace Client.Web.Component.Shared.Models;

public record IconSvgStyle(string Style);

public record IconSvgInformation(SvgIconData IconSvgData, IconComponent ComponentType);
