using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Shared.Typography;

public enum TextAlignment
{
    Left,
    Center,
    Right
}

/// <summary>
/// A styled stretch of a text: Length characters from Start.
/// </summary>
public record StyleSpan(int Start, int Length, bool Bold, bool Italic, IMaybe<ColorCode> Color);

/// <summary>
/// A text with its styled stretches and its alignment.
/// </summary>
public record StyledText(string Text, IReadOnlyList<StyleSpan> Spans, TextAlignment Alignment);
