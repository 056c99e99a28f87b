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
public record StyleSpan(int Start, int Length, FontStyling FontStyling, FontSizing FontSizing);

[Flags]
public enum FontStyling
{
    None = 0,
    Bold = 1,
    Italic = 2,
    Underline = 4
}

public enum FontSizing
{
    Small,
    Normal,
    Heading1,
    Heading2,
    Heading3
}

/// <summary>
/// A text with its styled stretches and its alignment.
/// </summary>
public record StyledText(string Text, IReadOnlyList<StyleSpan> StyleSpans, TextAlignment TextAlignment);
