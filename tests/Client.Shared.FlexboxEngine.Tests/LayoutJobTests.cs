/*
 * Covers the engine's whole job end to end: a node tree goes in, and a result tree of the same
 * shape comes out with resolved positions, sizes, padding, border and margin. The tests check
 * flexible growth, nesting, content-sized roots under a NaN viewport, root margins and display
 * none. They also check the leaf-only rule for measure functions and the default layout direction.
 */
using static Client.Shared.FlexboxEngine.Tests.Flex;

namespace Client.Shared.FlexboxEngine.Tests;

/// <summary>The part's one job: a FlexNode tree in, a FlexLayoutResult tree of the same shape out.</summary>
public class LayoutJobTests
{
    [Fact]
    public void RowOfFixedAndGrowingChildren()
    {
        var root = Box(Style,
            Box(Style with { Width = Pt(50) }),
            Box(Style with { FlexGrow = 1 }),
            Box(Style with { FlexGrow = 2 }),
            Box(Style with { Width = Pt(40) }));

        var r = Layout(root, 300, 100);

        AssertRect(r, 0, 0, 300, 100);
        Assert.Equal(4, r.Children.Count);
        // 210 points are free: the growing children share them 1:2, every child stretches to the row's height.
        AssertRect(r.Children[0], 0, 0, 50, 100);
        // Sharing the free space 1:2 gives 70 and 140, so positions accumulate to 50, 50 + 70 =
        // 120 and 120 + 140 = 260.
        AssertRect(r.Children[1], 50, 0, 70, 100);
        AssertRect(r.Children[2], 120, 0, 140, 100);
        AssertRect(r.Children[3], 260, 0, 40, 100);
    }

    [Fact]
    public void ResultTreeMirrorsTheInputTreeAndItsEdges()
    {
        var inner = Box(Style with
        {
            Width = Pt(20),
            Height = Pt(10),
            Margin = new FlexEdges(Pt(1), Pt(2), Pt(3), Pt(4)),
        });
        // Border edges are left 1, top 2, right 3, bottom 4. The first child therefore starts at 1
        // + 5 = 6 across and 2 + 5 = 7 down. Its stretched height is 50 minus 7 above and 4 + 5
        // below.
        var root = Box(Style with
        {
            Padding = FlexEdges.Uniform(Pt(5)),
            Border = new FlexEdges(Pt(1), Pt(2), Pt(3), Pt(4)),
        }, Box(Style, inner), Box(Style));

        var r = Layout(root, 100, 50);

        Assert.Equal(new FlexEdgeSizes(5, 5, 5, 5), r.Padding);
        Assert.Equal(new FlexEdgeSizes(1, 2, 3, 4), r.Border);
        Assert.Equal(new FlexEdgeSizes(0, 0, 0, 0), r.Margin);
        Assert.Equal(2, r.Children.Count);
        Assert.Single(r.Children[0].Children);
        Assert.Empty(r.Children[1].Children);
        // The first child sits inside border plus padding, and is as wide as its own content (margin included).
        AssertRect(r.Children[0], 6, 7, 24, 50 - 7 - 9);
        // The inner box sits at its own left and top margin inside a parent that has no padding or
        // border.
        AssertRect(r.Children[0].Children[0], 1, 2, 20, 10);
        Assert.Equal(new FlexEdgeSizes(1, 2, 3, 4), r.Children[0].Children[0].Margin);
    }

    [Fact]
    public void NaNViewportSizesTheRootToItsContent()
    {
        // With NaN for both viewport sides, the root takes the widest child's 50 as its width and
        // the column's summed 10 + 20 as its height.
        var root = Box(Style with { FlexDirection = FlexDirection.Column }, Sized(30, 10), Sized(50, 20));

        var r = Layout(root, float.NaN, float.NaN);

        AssertRect(r, 0, 0, 50, 30);
        AssertRect(r.Children[1], 0, 10, 50, 20);
    }

    [Fact]
    public void RootMarginsAndOwnSizeAreHonoured()
    {
        // A uniform 10 margin insets the root on all four sides of the 200 by 100 viewport. An
        // explicit width and height win over the viewport.
        var root = Box(Style with { Margin = FlexEdges.Uniform(Pt(10)) });
        AssertRect(Layout(root, 200, 100), 10, 10, 180, 80);

        var fixedRoot = Box(Style with { Width = Pt(50), Height = Pt(40) });
        AssertRect(Layout(fixedRoot, 200, 100), 0, 0, 50, 40);
    }

    [Fact]
    public void DisplayNoneTakesNoSpaceAndHasAZeroLayout()
    {
        // Only one 10 point gap remains between the two visible items, so the third child starts
        // at 20 + 10 = 30. The hidden node and its child get all-zero rectangles and edges.
        var root = Box(Style with { Gap = FlexGap.Uniform(Pt(10)) },
            Sized(20, 20),
            Box(Style with { Display = FlexDisplay.None, Width = Pt(30), Padding = FlexEdges.Uniform(Pt(3)) }, Sized(5, 5)),
            Sized(20, 20));

        var r = Layout(root, 200, 100);

        AssertRect(r.Children[1], 0, 0, 0, 0);
        Assert.Equal(new FlexEdgeSizes(0, 0, 0, 0), r.Children[1].Padding);
        AssertRect(r.Children[1].Children[0], 0, 0, 0, 0);
        AssertRect(r.Children[2], 30, 0, 20, 20);
    }

    [Fact]
    public void MeasuredNodeMustBeALeaf()
    {
        FlexMeasureFunc measure = (_, _, _, _) => new FlexSize(1, 1);
        // Passing both children and a measure function makes the FlexNode constructor throw
        // ArgumentException.
        Assert.Throws<ArgumentException>(() => new FlexNode(Style, new[] { Box(Style) }, measure));
    }

    [Fact]
    public void DefaultDirectionIsLeftToRight()
    {
        var root = Box(Style, Sized(10, 10));
        // Calls the engine directly with no direction argument; the child at X 0 shows that the
        // row runs left to right.
        var r = FlexLayoutEngine.Default.CalculateLayout(root, 100, 100);
        Assert.Equal(0, r.Children[0].X);
    }
}
