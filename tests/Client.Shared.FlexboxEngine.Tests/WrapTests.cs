/*
 * Checks multi-line layout. Items break to a new line when the next item plus its gap would
 * overflow, and each line resolves its own flexible lengths. Wrap-reverse stacks lines from the
 * cross end, and align-content places or stretches the lines in the leftover cross space. Row
 * builds a container of a given number of 40 by 10 boxes, and Wrapping is the shared style the
 * tests vary.
 */
using static Client.Shared.FlexboxEngine.Tests.Flex;

namespace Client.Shared.FlexboxEngine.Tests;

public class WrapTests
{
    private static FlexNode Row(FlexStyle style, int count) =>
        Box(style, Enumerable.Range(0, count).Select(_ => Box(Style with { Width = Pt(40), Height = Pt(10) })).ToArray());

    /// <summary>
    /// In these tests the first FlexGap value is the vertical gap and the second the horizontal
    /// one. In a row, lines are 5 apart and items 10 apart; in a column it is the reverse.
    /// </summary>
    private static readonly FlexStyle Wrapping = Style with
    {
        FlexWrap = FlexWrap.Wrap,
        Gap = new FlexGap(Pt(5), Pt(10)),
        AlignContent = FlexAlign.FlexStart,
    };

    [Fact]
    public void ItemsWrapWhenTheNextOneWouldOverflowTheLine()
    {
        var r = Layout(Row(Wrapping with { Width = Pt(100) }, 3), float.NaN, float.NaN);

        // 40 + 10 + 40 fits in 100, a third item (+ 10 + 40) does not: two lines, 5 apart.
        AssertRect(r, 0, 0, 100, 25);
        AssertRect(r.Children[0], 0, 0, 40, 10);
        AssertRect(r.Children[1], 50, 0, 40, 10);
        AssertRect(r.Children[2], 0, 15, 40, 10);
    }

    [Fact]
    public void NoWrapKeepsOneLineAndShrinks()
    {
        // Three 40 items and two 10 gaps make 140 in a 100 wide row. The 40 point overflow takes
        // 13.33 from each item, and the third starts at 2 × (26.67 + 10) = 73.33.
        var r = Layout(Row(Style with { Width = Pt(100), Gap = new FlexGap(Pt(5), Pt(10)) }, 3), float.NaN, float.NaN);

        // 120 + 20 of gaps in 100: 40 too much, shrunk equally.
        Assert.All(r.Children, c => Assert.Equal(0, c.Y));
        AssertRect(r.Children[0], 0, 0, 26.67f, 10);
        AssertRect(r.Children[2], 73.33f, 0, 26.67f, 10);
    }

    [Fact]
    public void WrapReverseStacksLinesFromTheCrossEnd()
    {
        // The first line goes to the bottom of the 100 high container at 90. The second line sits
        // above it at 90 - 5 - 10 = 75.
        var r = Layout(Row(Wrapping with { FlexWrap = FlexWrap.WrapReverse }, 3), 100, 100);

        AssertRect(r.Children[0], 0, 90, 40, 10);
        AssertRect(r.Children[1], 50, 90, 40, 10);
        AssertRect(r.Children[2], 0, 75, 40, 10);
    }

    [Theory]
    [InlineData(FlexAlign.FlexStart, 0, 15)]
    [InlineData(FlexAlign.FlexEnd, 75, 90)]
    [InlineData(FlexAlign.Center, 37.5f, 52.5f)]
    [InlineData(FlexAlign.SpaceBetween, 0, 90)]
    [InlineData(FlexAlign.SpaceAround, 18.75f, 71.25f)]
    public void AlignContentPlacesTheLines(FlexAlign alignContent, float firstLineY, float secondLineY)
    {
        var r = Layout(Row(Wrapping with { AlignContent = alignContent }, 3), 100, 100);

        Assert.Equal(firstLineY, r.Children[0].Y, 0.01f);
        Assert.Equal(firstLineY, r.Children[1].Y, 0.01f);
        Assert.Equal(secondLineY, r.Children[2].Y, 0.01f);
    }

    [Fact]
    public void AlignContentStretchGrowsTheLinesAndStretchesAutoHeightItems()
    {
        var item = Style with { Width = Pt(40) };
        var root = Box(Wrapping with { AlignContent = FlexAlign.Stretch },
            Box(item with { Height = Pt(10) }), Box(item), Box(item));

        var r = Layout(root, 100, 100);

        // The lines are 10 and 0 high, 5 apart: the 85 free points go 42.5 to each line.
        AssertRect(r.Children[0], 0, 0, 40, 10);
        // The second item has no height, so it stretches to its grown line's 10 + 42.5 = 52.5. The
        // second line starts at 52.5 + 5.
        AssertRect(r.Children[1], 50, 0, 40, 52.5f);
        AssertRect(r.Children[2], 0, 57.5f, 40, 42.5f);
    }

    [Fact]
    public void ColumnWrapBreaksOnTheHeight()
    {
        var style = Wrapping with { FlexDirection = FlexDirection.Column, Height = Pt(25) };
        // The container is 40 + 10 + 40 = 90 wide: two 40 wide columns and the 10 gap between
        // them.
        var r = Layout(Row(style, 3), float.NaN, float.NaN);

        // Two items (10 + 5 + 10) fill the 25 high column; the third starts a second column 10 to the right.
        AssertRect(r, 0, 0, 90, 25);
        AssertRect(r.Children[1], 0, 15, 40, 10);
        AssertRect(r.Children[2], 50, 0, 40, 10);
    }

    [Fact]
    public void EachLineResolvesItsOwnFlexibleLengths()
    {
        var grow = Style with { Width = Pt(40), Height = Pt(10), FlexGrow = 1 };
        // This container has no gap. The first line holds 80 and grows each item by 10 to 50. The
        // lone item on the second line takes all 60 free points and reaches 100.
        var root = Box(Style with { FlexWrap = FlexWrap.Wrap, AlignContent = FlexAlign.FlexStart, Width = Pt(100) },
            Box(grow), Box(grow), Box(grow));

        var r = Layout(root, float.NaN, float.NaN);

        AssertRect(r.Children[0], 0, 0, 50, 10);
        AssertRect(r.Children[1], 50, 0, 50, 10);
        AssertRect(r.Children[2], 0, 10, 100, 10);
    }
}
