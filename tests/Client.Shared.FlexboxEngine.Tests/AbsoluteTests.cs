/*
 * Checks absolute positioning in the flexbox engine inside a 200 by 100 container with a 5 point
 * border and 10 point padding. Insets and percentages are measured against the padding box, and
 * absolute children take no space in the flow. Without insets, an absolute child is placed by the
 * container's justify and align settings.
 */
using static Client.Shared.FlexboxEngine.Tests.Flex;

namespace Client.Shared.FlexboxEngine.Tests;

public class AbsoluteTests
{
    // A 200 x 100 container with a 5 point border and 10 point padding: the insets count from inside the border.
    private static FlexStyle Container => Style with { Border = FlexEdges.Uniform(Pt(5)), Padding = FlexEdges.Uniform(Pt(10)) };

    private static FlexStyle Abs(FlexValue left, FlexValue top, FlexValue right, FlexValue bottom) => Style with
    {
        PositionType = FlexPositionType.Absolute,
        Position = new FlexEdges(left, top, right, bottom),
    };

    [Fact]
    public void LeftAndTopInsetsCountFromThePaddingBox()
    {
        var child = Box(Abs(Pt(10), Pt(20), FlexValue.Undefined, FlexValue.Undefined) with { Width = Pt(50), Height = Pt(30) });
        var r = Layout(Box(Container, child), 200, 100);

        // The 10 point left inset plus the 5 point border gives 15; 20 top plus 5 gives 25.
        AssertRect(r.Children[0], 15, 25, 50, 30);
    }

    [Fact]
    public void RightAndBottomInsetsCountFromTheFarSide()
    {
        var child = Box(Abs(FlexValue.Undefined, FlexValue.Undefined, Pt(10), Pt(20)) with
        {
            Width = Pt(50),
            Height = Pt(30),
            Margin = FlexEdges.Uniform(Pt(1)),
        });
        var r = Layout(Box(Container, child), 200, 100);

        // From the far edges: 200 minus border 5, right inset 10, margin 1 and width 50 gives 134;
        // vertically 100 - 5 - 20 - 1 - 30 gives 44.
        AssertRect(r.Children[0], 200 - 5 - 10 - 1 - 50, 100 - 5 - 20 - 1 - 30, 50, 30);
    }

    [Fact]
    public void OpposingInsetsSizeAnAutoBox()
    {
        var child = Box(Abs(Pt(10), Pt(10), Pt(20), Pt(30)));
        var r = Layout(Box(Container, child), 200, 100);

        // The padding box is 190 by 90; insets of 10 + 20 and 10 + 30 leave 160 by 50, placed at 5
        // + 10 = 15 on both axes.
        AssertRect(r.Children[0], 15, 15, 190 - 30, 90 - 40);
    }

    [Fact]
    public void PercentInsetsAndSizesResolveAgainstThePaddingBox()
    {
        var child = Box(Abs(Pct(10), Pct(50), FlexValue.Undefined, FlexValue.Undefined) with { Width = Pct(50), Height = Pct(10) });
        var r = Layout(Box(Container, child), 200, 100);

        // 10% of the 190 wide padding box is 19 and 50% of its 90 height is 45; a width of 50%
        // gives 95 and a height of 10% gives 9.
        AssertRect(r.Children[0], 5 + 19, 5 + 45, 95, 9);
    }

    [Fact]
    public void AbsoluteChildrenTakeNoFlowSpace()
    {
        var r = Layout(Box(Container,
            Box(Abs(Pt(0), Pt(0), FlexValue.Undefined, FlexValue.Undefined) with { Width = Pt(50), Height = Pt(50) }),
            Sized(20, 20)), 200, 100);

        // The absolute child sits at the padding box origin (5, 5), while the flow child still
        // starts at the content edge, 15, as if the absolute one were absent.
        AssertRect(r.Children[0], 5, 5, 50, 50);
        AssertRect(r.Children[1], 15, 15, 20, 20);
    }

    [Fact]
    public void WithoutInsetsTheStaticPositionFollowsJustifyAndAlign()
    {
        var container = Container with { JustifyContent = FlexJustify.Center, AlignItems = FlexAlign.FlexEnd };
        var child = Box(Abs(FlexValue.Undefined, FlexValue.Undefined, FlexValue.Undefined, FlexValue.Undefined) with
        {
            Width = Pt(30),
            Height = Pt(20),
        });
        var r = Layout(Box(container, child), 200, 100);

        // The content box spans 15 to 185, 170 wide, so centring a 30 wide box gives 15 + 70 = 85;
        // FlexEnd puts its bottom at 100 - 15, so y is 65.
        AssertRect(r.Children[0], 15 + (170 - 30) / 2f, 100 - 15 - 20, 30, 20);
    }

    [Fact]
    public void AnAbsoluteBoxLaysOutItsOwnChildren()
    {
        var child = Box(Abs(Pt(0), Pt(0), Pt(0), Pt(0)) with { JustifyContent = FlexJustify.FlexEnd }, Sized(10, 10));
        var r = Layout(Box(Container, child), 200, 100);

        AssertRect(r.Children[0], 5, 5, 190, 90);
        // Zero insets stretch the box to the 190 by 90 padding box, and its FlexEnd justify puts
        // the 10 wide child at 190 - 10 = 180, relative to that box.
        AssertRect(r.Children[0].Children[0], 180, 0, 10, 10);
    }
}
