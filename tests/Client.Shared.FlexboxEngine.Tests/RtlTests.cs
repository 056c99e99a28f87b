/*
 * Checks right-to-left layout. A row's main start moves to the right edge, justify-content and
 * row-reverse flip with it, and a column's cross start moves right. A node's Direction style
 * overrides the direction passed in or inherited. Insets and margins named left or right stay on
 * their physical side.
 */
using static Client.Shared.FlexboxEngine.Tests.Flex;

namespace Client.Shared.FlexboxEngine.Tests;

public class RtlTests
{
    [Fact]
    public void ARowRunsFromTheRightInRtl()
    {
        // Padding edges are left 10 and right 20. The row starts at the right content edge, so the
        // first item is at 200 - 20 - 50 = 130. The second is 5 further left, past its own 30
        // width, at 95.
        var root = Box(Style with { Padding = new FlexEdges(Pt(10), Pt(0), Pt(20), Pt(0)), Gap = FlexGap.Uniform(Pt(5)) },
            Sized(50, 10), Sized(30, 10));

        var r = Layout(root, 200, 100, FlexLayoutDirection.Rtl);

        Assert.Equal(200 - 20 - 50, r.Children[0].X);
        Assert.Equal(200 - 20 - 50 - 5 - 30, r.Children[1].X);
    }

    [Fact]
    public void JustifyFlexEndAndRowReverseFlipBackInRtl()
    {
        // In RTL, flex-end is the left edge. Row-reverse runs left to right again: 0 first, then
        // 50 after the 50 wide first item.
        var end = Layout(Box(Style with { JustifyContent = FlexJustify.FlexEnd }, Sized(50, 10)), 200, 100, FlexLayoutDirection.Rtl);
        Assert.Equal(0, end.Children[0].X);

        var reverse = Layout(Box(Style with { FlexDirection = FlexDirection.RowReverse }, Sized(50, 10), Sized(30, 10)), 200, 100, FlexLayoutDirection.Rtl);
        Assert.Equal(0, reverse.Children[0].X);
        Assert.Equal(50, reverse.Children[1].X);
    }

    [Fact]
    public void AColumnAlignsItsItemsToTheRightInRtl()
    {
        // In RTL the cross start is the right edge, so the 50 wide item sits at 200 - 50 = 150.
        var root = Box(Style with { FlexDirection = FlexDirection.Column, AlignItems = FlexAlign.FlexStart }, Sized(50, 10));

        var r = Layout(root, 200, 100, FlexLayoutDirection.Rtl);

        AssertRect(r.Children[0], 150, 0, 50, 10);
    }

    [Fact]
    public void AStyleDirectionOverridesTheInheritedOne()
    {
        var ltrRow = Box(Style with { Direction = FlexLayoutDirection.Ltr, Width = Pt(100) }, Sized(10, 10));
        var rtlRow = Box(Style with { Direction = FlexLayoutDirection.Rtl, Width = Pt(100) }, Sized(10, 10));
        var inherit = Box(Style with { Width = Pt(100) }, Sized(10, 10));
        var root = Box(Style with { FlexDirection = FlexDirection.Column, AlignItems = FlexAlign.FlexStart }, ltrRow, rtlRow, inherit);

        // Under RTL each 100 wide row sits at the column's right, at X 200. The Ltr row puts its
        // item at 0, while the Rtl row and the inheriting row put it at 100 - 10 = 90. Under LTR
        // the inheriting row switches to 0.
        var fromRtl = Layout(root, 300, 300, FlexLayoutDirection.Rtl);
        Assert.Equal(0, fromRtl.Children[0].Children[0].X);
        Assert.Equal(90, fromRtl.Children[1].Children[0].X);
        Assert.Equal(90, fromRtl.Children[2].Children[0].X);
        Assert.Equal(200, fromRtl.Children[0].X);

        var fromLtr = Layout(root, 300, 300);
        Assert.Equal(0, fromLtr.Children[2].Children[0].X);
        Assert.Equal(0, fromLtr.Children[0].X);
    }

    [Fact]
    public void PhysicalInsetsAndMarginsStayPhysicalInRtl()
    {
        // The absolute child keeps its left inset of 7 and leaves the in-flow child first in the
        // row. That child starts at the right edge, and its right margin pushes it to 175.
        var root = Box(Style,
            Box(Style with { PositionType = FlexPositionType.Absolute, Position = FlexEdges.AllUndefined with { Left = Pt(7) }, Width = Pt(10), Height = Pt(10) }),
            Box(Style with { Width = Pt(10), Height = Pt(10), Margin = FlexEdges.AllUndefined with { Right = Pt(15) } }));

        var r = Layout(root, 200, 100, FlexLayoutDirection.Rtl);

        Assert.Equal(7, r.Children[0].X);
        Assert.Equal(200 - 15 - 10, r.Children[1].X);
    }

    [Fact]
    public void RelativeInsetsShiftAnItemWithoutMovingItsSiblings()
    {
        var root = Box(Style,
            Box(Style with { Width = Pt(10), Height = Pt(10), Position = FlexEdges.AllUndefined with { Right = Pt(4), Top = Pt(3) } }),
            Sized(10, 10));

        // The first item is laid out at 190, then its right inset of 4 and top inset of 3 move it
        // to 186, 3. The sibling still sits beside the unshifted spot, at 180.
        var r = Layout(root, 200, 100, FlexLayoutDirection.Rtl);

        AssertRect(r.Children[0], 190 - 4, 3, 10, 10);
        Assert.Equal(180, r.Children[1].X);
    }
}
