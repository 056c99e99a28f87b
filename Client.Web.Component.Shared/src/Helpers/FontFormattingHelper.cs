/*
 * Turns presenter typography settings into inline CSS and MudBlazor alignment values. GetStyle
 * builds a style string from flag-based styling plus a fixed pixel size per sizing level, and
 * ToAlign maps a text alignment to MudBlazor's Align.
 */
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Shared.Typography;
using System.ComponentModel;
using System.Text;

namespace Client.Web.Component.Shared.Helpers;

public static class FontFormattingHelper
{
    public static string GetStyle(FontStyling fontStyling, FontSizing fontSizing)
    {
        StringBuilder style = new();

        // Each flag is tested on its own, so Bold | Italic yields "font-weight: bold;font-style:
        // italic;" followed by the size.
        if (fontStyling.HasFlag(FontStyling.Bold))
        {
            style.Append("font-weight: bold;");
        }
        if (fontStyling.HasFlag(FontStyling.Italic))
        {
            style.Append("font-style: italic;");
        }
        if (fontStyling.HasFlag(FontStyling.Underline))
        {
            style.Append("text-decoration: underline;");
        }
        // Sizing values not listed here fall back to the Normal size of 16px.
        var fontSize = fontSizing switch
        {
            FontSizing.Heading1 => 18,
            FontSizing.Heading2 => 21,
            FontSizing.Heading3 => 27,
            FontSizing.Small => 14,
            FontSizing.Normal => 16,
            _ => 16
        };
        style.Append($"font-size: {fontSize}px;");

        return style.ToString();
    }

    public static Align ToAlign(this TextAlignment textAlignment)
    {
        // Any other alignment value, such as an undefined enum value, renders left-aligned.
        return textAlignment switch
        {
            TextAlignment.Left => Align.Left,
            TextAlignment.Right => Align.Right,
            TextAlignment.Center => Align.Center,
            _ => Align.Left,
        };
    }
}
