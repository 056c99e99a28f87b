namespace Client.Web.Component.Svgs;

/// <summary>
/// SVG-specific icon data model for internal use in client web components.
/// </summary>
/// <param name="ViewBox">SVG viewBox attribute value (e.g., "0 0 24 24", "2 -6 24 24", "4 -2 24 24")</param>
/// <param name="Paths">SVG path data string(s) for rendering</param>
/// <param name="HasFilledToReplace">Indicates if icon supports color customization via filled attribute</param>
public record SvgIconData(string ViewBox, string Paths, bool HasFilledToReplace)
{
}
