/*
 * Turns StyledText into a RenderFragment. The fragment is a container element whose style sets the
 * text alignment and, optionally, pre-wrap white space. If the text has no style spans, the whole
 * text goes into the container. Otherwise each valid span becomes an inline span element holding
 * its own substring, and only characters covered by spans are rendered.
 */
using Client.Web.Component.Shared.Helpers;
using Microsoft.AspNetCore.Components;
using ElbeRix.Flow.Client.Presenter.Shared.Typography;

namespace Client.Web.Component.Shared.Text
{
    public static class StyledTextRenderBuilder
    {
        public static RenderFragment Build(
            StyledText styledText,
            string containerTag = "div",
            bool preserveWhiteSpaceAndLineBreaks = false) => builder =>
        {
            // One counter numbers every element, attribute and content frame in order. The numbers
            // therefore depend on how many spans are rendered.
            var seq = 0;

            builder.OpenElement(seq++, containerTag);

            var containerStyle = $"text-align:{FontFormattingHelper.ToAlign(styledText.TextAlignment)};";
            if (preserveWhiteSpaceAndLineBreaks)
                containerStyle += "white-space:pre-wrap;";

            builder.AddAttribute(seq++, "style", containerStyle);

            var plain = styledText.Text;

            // With no spans, the plain text is added and the container is closed early.
            if (styledText.StyleSpans.Count == 0)
            {
                builder.AddContent(seq++, plain);
                builder.CloseElement();
                return;
            }

            foreach (var span in styledText.StyleSpans)
            {
                // Spans that fall outside the text are skipped rather than throwing. For example,
                // with "Hello" (length 5), Start 3 Length 3 ends at 6 and is skipped, while Start
                // 0 Length 5 is kept.
                if (span.Start < 0 || span.Length <= 0 || span.Start + span.Length > plain.Length)
                    continue;

                builder.OpenElement(seq++, "span");

                var spanStyle = "display:inline;" + FontFormattingHelper.GetStyle(span.FontStyling, span.FontSizing);
                builder.AddAttribute(seq++, "style", spanStyle);
                builder.AddContent(seq++, plain.Substring(span.Start, span.Length));
                builder.CloseElement();
            }

            builder.CloseElement();
        };
    }
}
