namespace Client.Shared.FlexboxEngine.Tests;

/// <summary>Short builders over the public API, so each test reads as the CSS it checks.</summary>
internal static class Flex
{
    public static FlexStyle Style => FlexStyleDefaults.Default;

    public static FlexValue Pt(float v) => FlexValue.Point(v);

    public static FlexValue Pct(float v) => FlexValue.Percent(v);

    public static FlexNode Box(FlexStyle style, params FlexNode[] children) => FlexNode.Container(style, children);

    /// <summary>A childless box of a fixed point size.</summary>
    public static FlexNode Sized(float width, float height) => Box(Style with { Width = Pt(width), Height = Pt(height) });

    public static FlexLayoutResult Layout(FlexNode root, float width, float height, FlexLayoutDirection direction = FlexLayoutDirection.Ltr)
        => FlexLayoutEngine.Default.CalculateLayout(root, width, height, direction);

    /// <summary>Asserts X, Y, Width and Height to within 0.01.</summary>
    public static void AssertRect(FlexLayoutResult r, float x, float y, float width, float height)
    {
        Assert.Equal(x, r.X, 0.01f);
        Assert.Equal(y, r.Y, 0.01f);
        Assert.Equal(width, r.Width, 0.01f);
        Assert.Equal(height, r.Height, 0.01f);
    }
}
