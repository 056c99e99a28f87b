/*
 * Renders one string as a paragraph with invisible characters made visible. A tab becomes an arrow
 * span and a space becomes a middle dot. Any other code below 32 becomes a "block" span with its
 * ASCII abbreviation, optionally followed by a line break after LF. Rendering is skipped unless
 * Text changed since the last render, tracked by _text and _shouldRender.
 */
#nullable enable
namespace Client.Web.Component.Shared.Pages.Execution.Diagnostics;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

public class EscapedTextLine : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "p");
        __builder.AddAttribute(1, "class", "escapedText");
        string Text = this.Text;
        for (int i = 0; i < Text.Length; i++)
        {
            char c = Text[i];
            // Tab is tested before IsBlockedCharacter, so its "HT" abbreviation never appears.
            if (c == '\t')
            {
                __builder.AddMarkupContent(2, "<span class=\"tab\">→</span>");
            }
            else
            {
                string text;
                if (IsBlockedCharacter(c, out text))
                {
                    __builder.OpenElement(3, "span");
                    __builder.AddAttribute(4, "class", "block");
                    __builder.AddContent(5, text);
                    __builder.CloseElement();
                    // For LF (10) the break follows its "LF" label, so the label ends the line it
                    // terminates.
                    if (c == 10 && ShowNewLines)
                    {
                        __builder.AddMarkupContent(6, "<br>");
                    }
                }
                else if (c == ' ')
                {
                    __builder.AddMarkupContent(7, "<span class=\"space\">·</span>");
                }
                else
                {
                    // Characters above 31 are added as plain text content, which the renderer
                    // escapes.
                    __builder.AddContent(8, (object?)c);
                }
            }
        }
        __builder.CloseElement();
    }

    [Parameter]
    public bool ShowNewLines { get; set; }

    protected override void OnParametersSet()
    {
        // Only a change of Text sets the flag; the comparison is ordinal string equality.
        if (Text != _text)
        {
            _text = Text;
            _shouldRender = true;
        }

        base.OnParametersSet();
    }

    protected override bool ShouldRender()
    {
        return _shouldRender;
    }

    protected override void OnAfterRender(bool firstRender)
    {
        // Cleared after every render, so later parent renders with the same Text skip this
        // component.
        _shouldRender = false;

        base.OnAfterRender(firstRender);
    }

    private bool IsBlockedCharacter(char c, out string textRepresentation)
    {
        textRepresentation = string.Empty;
        // Codes 0 through 31 are blocked; e.g. 27 returns true with "ESC", while 65 ('A') returns
        // false with an empty string.
        if (c > 31)
        {
            return false;
        }

        textRepresentation = GetAbbreviationForUnicode(c);
        return true;
    }

    private string GetAbbreviationForUnicode(char c)
    {
        // Maps each code 0–30 to its ASCII control name; every other value falls through to "US",
        // which is correct for 31.
        string result = ((c == 0) ? "NUL" : ((c == 1) ? "SOH" : ((c == 2) ? "STX" : ((c == 3) ? "ETX" : ((c == 4) ? "EOT" : ((c == 5) ? "ENQ" : ((c == 6) ? "ACK" : ((c == 7) ? "BEL" : ((c == 8) ? "BS" : ((c == 9) ? "HT" : ((c == 10) ? "LF" : ((c == 11) ? "VT" : ((c == 12) ? "FF" : ((c == 13) ? "CR" : ((c == 14) ? "SO" : ((c == 15) ? "SI" : ((c == 16) ? "DLE" : ((c == 17) ? "DC1" : ((c == 18) ? "DC2" : ((c == 19) ? "DC3" : ((c == 20) ? "DC4" : ((c == 21) ? "NAK" : ((c == 22) ? "SYN" : ((c == 23) ? "ETB" : ((c == 24) ? "CAN" : ((c == 25) ? "EM" : ((c == 26) ? "SUB" : ((c == 27) ? "ESC" : ((c == 28) ? "FS" : ((c == 29) ? "GS" : ((c == 30) ? "RS" : "US")))))))))))))))))))))))))))))));
        return result;
    }

    [Parameter]
    [EditorRequired]
    public string Text { get; set; } = string.Empty;

    private bool _shouldRender = true;
    private string _text = string.Empty;
}
