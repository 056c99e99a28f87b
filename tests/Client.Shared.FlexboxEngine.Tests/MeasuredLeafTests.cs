using static Client.Shared.FlexboxEngine.Tests.Flex;

namespace Client.Shared.FlexboxEngine.Tests;

public class MeasuredLeafTests
{
    /// <summary>Five words 100 wide, on 20 high lines: 500 wide on one line, 100 at its narrowest. It logs each call.</summary>
    internal sealed class Text
    {
        public readonly List<(float W, FlexMeasureMode WMode, float H, FlexMeasureMode HMode)> Calls = new();

        public FlexSize Measure(float w, FlexMeasureMode wMode, float h, FlexMeasureMode hMode)
        {
            Calls.Add((w, wMode, h, hMode));
            float perLine = wMode == FlexMeasureMode.Undefined ? 5 : Math.Clamp(MathF.Floor(w / 100), 1, 5);
            return new FlexSize(wMode == FlexMeasureMode.Exactly ? w : perLine * 100, MathF.Ceiling(5 / perLine) * 20);
        }
    }

    [Fact]
    public void TheTextIsMeasuredOnOneLineThenShrunkAndWrapped()
    {
        var text = new Text();
        var root = Box(Style with { AlignItems = FlexAlign.FlexStart }, FlexNode.Leaf(Style, text.Measure));

        var r = Layout(root, 300, 100);

        AssertRect(r.Children[0], 0, 0, 300, 40);
        // Its flex basis is its max-content width, the height bounded by the container ...
        Assert.Contains((float.NaN, FlexMeasureMode.Undefined, 100f, FlexMeasureMode.AtMost), text.Calls);
        // ... its min-content width is asked for as "at most 0" ...
        Assert.Contains(text.Calls, c => c.W == 0 && c.WMode == FlexMeasureMode.AtMost);
        // ... and, shrunk to 300, its height is measured at exactly that width.
        Assert.Contains((300f, FlexMeasureMode.Exactly, 100f, FlexMeasureMode.AtMost), text.Calls);
    }

    [Fact]
    public void StyleSizesAndStretchAreExactly()
    {
        var text = new Text();
        var root = Box(Style, FlexNode.Leaf(Style with { Width = Pt(100) }, text.Measure));

        var r = Layout(root, 300, 100);

        // Width fixed by style, height by stretch: both exact, so the text is only asked for its min-content width.
        AssertRect(r.Children[0], 0, 0, 100, 100);
        Assert.All(text.Calls, c => Assert.Equal((0f, FlexMeasureMode.AtMost), (c.W, c.WMode)));

        var column = new Text();
        var r2 = Layout(Box(Style with { FlexDirection = FlexDirection.Column }, FlexNode.Leaf(Style, column.Measure)), 300, 400);

        // In a column the stretched width is exact and the height is measured.
        AssertRect(r2.Children[0], 0, 0, 300, 20 * 2);
        Assert.All(column.Calls, c => Assert.Equal((300f, FlexMeasureMode.Exactly), (c.W, c.WMode)));
    }

    [Fact]
    public void AnUnboundedLeafIsMeasuredWithUndefinedModes()
    {
        var text = new Text();
        var r = Layout(FlexNode.Leaf(Style, text.Measure), float.NaN, float.NaN);

        AssertRect(r, 0, 0, 500, 20);
        Assert.Equal((float.NaN, FlexMeasureMode.Undefined, float.NaN, FlexMeasureMode.Undefined), Assert.Single(text.Calls));
    }

    [Fact]
    public void PaddingAndBorderAreAddedAroundTheMeasuredContent()
    {
        var text = new Text();
        var leaf = FlexNode.Leaf(Style with { Padding = FlexEdges.Uniform(Pt(10)), Border = FlexEdges.Uniform(Pt(5)) }, text.Measure);
        var root = Box(Style with { AlignItems = FlexAlign.FlexStart }, leaf);

        var r = Layout(root, 300, 200);

        // The content gets exactly 300 - 30 = 270: two words a line, three lines, 60 + 30 high.
        AssertRect(r.Children[0], 0, 0, 300, 90);
        Assert.Contains(text.Calls, c => c.W == 270 && c.WMode == FlexMeasureMode.Exactly);
    }

    [Fact]
    public void MeasuredLeavesShareARowWithFlexibleSiblings()
    {
        var root = Box(Style with { AlignItems = FlexAlign.Center },
            FlexNode.Leaf(Style with { FlexShrink = 0 }, (_, _, _, _) => new FlexSize(80, 16)),
            Box(Style with { FlexGrow = 1, Height = Pt(4) }),
            FlexNode.Leaf(Style with { FlexShrink = 0 }, (_, _, _, _) => new FlexSize(40, 24)));

        var r = Layout(root, 400, 40);

        AssertRect(r.Children[0], 0, 12, 80, 16);
        AssertRect(r.Children[1], 80, 18, 280, 4);
        AssertRect(r.Children[2], 360, 8, 40, 24);
    }

    [Fact]
    public void AnUnshrinkableTextOverflowsItsRow()
    {
        var text = new Text();
        var root = Box(Style with { AlignItems = FlexAlign.FlexStart }, FlexNode.Leaf(Style with { FlexShrink = 0 }, text.Measure));

        var r = Layout(root, 300, 100);

        AssertRect(r.Children[0], 0, 0, 500, 20);
    }

    [Fact]
    public void AFitContentContainerWrapsItsTextAtTheAvailableWidth()
    {
        // The column's width is auto and not stretched: at most the 300 available, so the text wraps inside it.
        var text = new Text();
        var column = Box(Style with { FlexDirection = FlexDirection.Column }, FlexNode.Leaf(Style, text.Measure));
        var root = Box(Style with { FlexDirection = FlexDirection.Column, AlignItems = FlexAlign.FlexStart }, column);

        var r = Layout(root, 300, 200);

        AssertRect(r.Children[0], 0, 0, 300, 40);
        AssertRect(r.Children[0].Children[0], 0, 0, 300, 40);
    }

    [Fact]
    public void AspectRatioDerivesTheMissingSide()
    {
        var root = Box(Style with { AlignItems = FlexAlign.FlexStart },
            Box(Style with { Width = Pt(50), AspectRatio = 2 }),
            Box(Style with { Height = Pt(40), AspectRatio = 2 }));

        var r = Layout(root, 300, 100);

        AssertRect(r.Children[0], 0, 0, 50, 25);
        AssertRect(r.Children[1], 50, 0, 80, 40);
    }

    [Fact]
    public void AspectRatioFollowsAFlexedMainSize()
    {
        var root = Box(Style with { AlignItems = FlexAlign.FlexStart }, Box(Style with { FlexGrow = 1, AspectRatio = 4 }));

        var r = Layout(root, 200, 100);

        AssertRect(r.Children[0], 0, 0, 200, 50);
    }
}
