/*
 * Checks how the flexbox engine places items along and across a line. Justify-content spreads a
 * container's free main-axis space, and align-items and align-self place each item on the cross
 * axis. Auto margins, reversed directions, padding, border and gaps move the starting point. Each
 * test builds a small tree with the shared Box, Sized and Style helpers, lays it out in a fixed
 * viewport and compares the child rectangles against hand-worked numbers.
 */
using static Client.Shared.FlexboxEngine.Tests.Flex;

namespace Client.Shared.FlexboxEngine.Tests;

public class JustifyAlignTests
{
    /// <summary>
    /// Three 20 wide items in a 200 wide row leave 140 free. Center starts at 70 and flex-end at
    /// 140. Space-between puts 70 between items, giving 0, 90 and 180. Space-around gives each item
    /// 46.667, split evenly on its two sides, so the first starts at 23.333.
    /// </summary>
    [Theory]
    [InlineData(FlexJustify.FlexStart, 0, 20, 40)]
    [InlineData(FlexJustify.Center, 70, 90, 110)]
    [InlineData(FlexJustify.FlexEnd, 140, 160, 180)]
    [InlineData(FlexJustify.SpaceBetween, 0, 90, 180)]
    [InlineData(FlexJustify.SpaceAround, 23.333f, 90, 156.667f)]
    public void JustifyContentDistributesTheFreeMainSpace(FlexJustify justify, float x0, float x1, float x2)
    {
        var root = Box(Style with { JustifyContent = justify }, Sized(20, 10), Sized(20, 10), Sized(20, 10));

        var r = Layout(root, 200, 50);

        Assert.Equal(x0, r.Children[0].X, 0.01f);
        Assert.Equal(x1, r.Children[1].X, 0.01f);
        Assert.Equal(x2, r.Children[2].X, 0.01f);
    }

    [Fact]
    public void JustifyContentWorksDownAColumn()
    {
        // The 100 high column holds 20 + 30, leaving 50 free, so flex-end starts the first item at
        // 50 and the second at 50 + 20 = 70.
        var root = Box(Style with { FlexDirection = FlexDirection.Column, JustifyContent = FlexJustify.FlexEnd },
            Sized(10, 20), Sized(10, 30));

        var r = Layout(root, 50, 100);

        Assert.Equal(50, r.Children[0].Y);
        Assert.Equal(70, r.Children[1].Y);
    }

    /// <summary>
    /// Within the 100 high line, the 20 high item sits at 40 when centred and at 80 at flex-end.
    /// With a single item, baseline lands at the start, and only stretch changes the height.
    /// </summary>
    [Theory]
    [InlineData(FlexAlign.FlexStart, 0, 20)]
    [InlineData(FlexAlign.Center, 40, 20)]
    [InlineData(FlexAlign.FlexEnd, 80, 20)]
    [InlineData(FlexAlign.Baseline, 0, 20)]
    [InlineData(FlexAlign.Stretch, 0, 100)]
    public void AlignItemsPlacesItemsAcrossTheLine(FlexAlign align, float y, float height)
    {
        // The item's height is auto; its content is 20 high.
        var root = Box(Style with { AlignItems = align }, Box(Style with { Width = Pt(10) }, Sized(10, 20)));

        var r = Layout(root, 200, 100);

        AssertRect(r.Children[0], 0, y, 10, height);
    }

    [Fact]
    public void AlignSelfOverridesAlignItems()
    {
        // The first child follows the container's center: (100 - 20) / 2 = 40. The second
        // overrides it to the end at 80. The third has no height, so it is stretched to the full
        // 100, starting after its two 10 wide siblings.
        var root = Box(Style with { AlignItems = FlexAlign.Center },
            Sized(10, 20),
            Box(Style with { Width = Pt(10), Height = Pt(20), AlignSelf = FlexAlign.FlexEnd }),
            Box(Style with { Width = Pt(10), AlignSelf = FlexAlign.Stretch }));

        var r = Layout(root, 200, 100);

        Assert.Equal(40, r.Children[0].Y);
        Assert.Equal(80, r.Children[1].Y);
        AssertRect(r.Children[2], 20, 0, 10, 100);
    }

    [Fact]
    public void StretchRespectsCrossMarginsAndMaxSize()
    {
        // The margin edges here go left, top, right, bottom. The stretched first child loses 5
        // above and 15 below, leaving 80 of the 100. The second child's stretch stops at its max
        // height of 30.
        var root = Box(Style,
            Box(Style with { Width = Pt(10), Margin = new FlexEdges(Pt(0), Pt(5), Pt(0), Pt(15)) }),
            Box(Style with { Width = Pt(10), MaxHeight = Pt(30) }));

        var r = Layout(root, 200, 100);

        AssertRect(r.Children[0], 0, 5, 10, 80);
        AssertRect(r.Children[1], 10, 0, 10, 30);
    }

    [Fact]
    public void AutoMarginsTakeTheFreeSpaceBeforeJustifyContent()
    {
        // The auto left margin takes all 160 free points, so justify-content center has nothing
        // left to distribute and the first item stays at 0.
        var root = Box(Style with { JustifyContent = FlexJustify.Center },
            Sized(20, 10),
            Box(Style with { Width = Pt(20), Height = Pt(10), Margin = FlexEdges.AllUndefined with { Left = FlexValue.Auto } }));

        var r = Layout(root, 200, 100);

        Assert.Equal(0, r.Children[0].X);
        Assert.Equal(180, r.Children[1].X);
        Assert.Equal(160, r.Children[1].Margin.Left, 0.01f);
    }

    [Fact]
    public void AutoMarginsOnAllSidesCentreAnItem()
    {
        // Auto margins on every side split the free space evenly in both axes: (200 - 20) / 2 = 90
        // across and (100 - 10) / 2 = 45 down.
        var root = Box(Style, Box(Style with { Width = Pt(20), Height = Pt(10), Margin = FlexEdges.Uniform(FlexValue.Auto) }));

        var r = Layout(root, 200, 100);

        AssertRect(r.Children[0], 90, 45, 20, 10);
    }

    [Fact]
    public void ReversedDirectionsStartFromTheOtherEnd()
    {
        // Row-reverse starts at the right edge: the 20 wide first item ends at 200, and the 30
        // wide second item sits just left of it at 150.
        var rowReverse = Layout(Box(Style with { FlexDirection = FlexDirection.RowReverse }, Sized(20, 10), Sized(30, 10)), 200, 100);
        Assert.Equal(180, rowReverse.Children[0].X);
        Assert.Equal(150, rowReverse.Children[1].X);

        var columnReverse = Layout(Box(Style with { FlexDirection = FlexDirection.ColumnReverse, JustifyContent = FlexJustify.FlexEnd },
            Sized(20, 10), Sized(20, 30)), 200, 100);
        // Packed towards the main end, which is the top: the last item comes first.
        Assert.Equal(30, columnReverse.Children[0].Y);
        Assert.Equal(0, columnReverse.Children[1].Y);
    }

    [Fact]
    public void PaddingBorderAndGapsOffsetTheItems()
    {
        // Padding edges are left 10, top 20, right 30, bottom 40. With flex-end alignment the
        // items hug the right content edge at 200 - 2 - 30 - 10. The second item starts after the
        // first's 10 plus the 7 gap, at 22 + 17 = 39.
        var root = Box(Style with
        {
            FlexDirection = FlexDirection.Column,
            AlignItems = FlexAlign.FlexEnd,
            Padding = new FlexEdges(Pt(10), Pt(20), Pt(30), Pt(40)),
            Border = FlexEdges.Uniform(Pt(2)),
            Gap = FlexGap.Uniform(Pt(7)),
        }, Sized(10, 10), Sized(10, 10));

        var r = Layout(root, 200, 200);

        AssertRect(r.Children[0], 200 - 2 - 30 - 10, 22, 10, 10);
        AssertRect(r.Children[1], 200 - 2 - 30 - 10, 39, 10, 10);
    }
}
