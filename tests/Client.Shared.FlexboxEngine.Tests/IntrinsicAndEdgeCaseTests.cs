using static Client.Shared.FlexboxEngine.Tests.Flex;

namespace Client.Shared.FlexboxEngine.Tests;

/// <summary>Rules the groups above lean on, where the spec leaves room; each expected value is what Chromium lays out.</summary>
public class IntrinsicAndEdgeCaseTests
{
    private static readonly FlexStyle StartColumn = Style with { FlexDirection = FlexDirection.Column, AlignItems = FlexAlign.FlexStart };

    [Fact]
    public void AnAutoWidthIsFitContentButNeverBelowMinContent()
    {
        // Two unshrinkable 60 wide boxes side by side: min- and max-content are 120, more than the 100 available.
        var r = Layout(Box(StartColumn, Box(Style, Sized(60, 10), Sized(60, 10))), 100, 100);

        Assert.Equal(120, r.Children[0].Width, 0.01f);
    }

    [Fact]
    public void AnAutoWidthWrappingRowTakesTheAvailableWidth()
    {
        // Its max-content (120) exceeds the 100 available, so it is 100 wide and wraps inside, not 60 wide.
        var row = Box(Style with { FlexWrap = FlexWrap.Wrap, AlignContent = FlexAlign.FlexStart }, Sized(60, 10), Sized(60, 10));

        var r = Layout(Box(StartColumn, row), 100, 100);

        AssertRect(r.Children[0], 0, 0, 100, 20);
        AssertRect(r.Children[0].Children[1], 0, 10, 60, 10);
    }

    [Theory]
    [InlineData(FlexDirection.Row, 0)]
    [InlineData(FlexDirection.RowReverse, 0)]
    public void SpaceAroundThatOverflowsFallsBackToTheStartEdge(FlexDirection direction, float x)
    {
        var root = Box(Style with { FlexDirection = direction, JustifyContent = FlexJustify.SpaceAround },
            Box(Style with { Width = Pt(150), Height = Pt(10), FlexShrink = 0 }));

        Assert.Equal(x, Layout(root, 100, 100).Children[0].X, 0.01f);
    }

    [Fact]
    public void PercentHeightsResolveInStretchedItemsButNotInContentSizedOnes()
    {
        FlexNode Item(FlexAlign align) => Box(Style with { Width = Pt(50), AlignSelf = align },
            Box(Style with { Width = Pt(10), Height = Pct(50) }), Sized(10, 80));
        var root = Box(Style with { AlignItems = FlexAlign.FlexStart }, Box(Style, Item(FlexAlign.Stretch), Item(FlexAlign.FlexStart)));

        var r = Layout(root, 200, float.NaN).Children[0];

        // Both items are 80 high; only the stretched one counts as definite, so only there 50% means 40.
        Assert.Equal(40, r.Children[0].Children[0].Height, 0.01f);
        Assert.Equal(0, r.Children[1].Children[0].Height, 0.01f);
        // A percentage that cannot resolve still stops the stretch.
        Assert.Equal(80, r.Children[0].Children[1].Height, 0.01f);
    }

    [Fact]
    public void AlignSelfPlacesAnAbsoluteBoxBetweenItsTopAndBottomInsets()
    {
        FlexNode Abs(FlexAlign align) => Box(Style with
        {
            PositionType = FlexPositionType.Absolute,
            AlignSelf = align,
            Position = new FlexEdges(Pt(0), Pt(10), FlexValue.Undefined, Pt(10)),
        }, Sized(20, 30));
        var root = Box(Style, Abs(FlexAlign.Auto), Abs(FlexAlign.Center), Abs(FlexAlign.FlexEnd));

        var r = Layout(root, 200, 100);

        AssertRect(r.Children[0], 0, 10, 20, 80);
        AssertRect(r.Children[1], 0, 35, 20, 30);
        AssertRect(r.Children[2], 0, 60, 20, 30);
    }

    [Fact]
    public void InRtlTheRightInsetWinsOverTheLeftOne()
    {
        var insets = new FlexEdges(Pt(10), FlexValue.Undefined, Pt(30), FlexValue.Undefined);
        var root = Box(Style,
            Box(Style with { Width = Pt(20), Height = Pt(10), Position = insets }),
            Box(Style with { PositionType = FlexPositionType.Absolute, Width = Pt(20), Height = Pt(10), Position = insets }));

        var ltr = Layout(root, 200, 100);
        Assert.Equal(10, ltr.Children[0].X, 0.01f);
        Assert.Equal(10, ltr.Children[1].X, 0.01f);

        var rtl = Layout(root, 200, 100, FlexLayoutDirection.Rtl);
        Assert.Equal(200 - 20 - 30, rtl.Children[0].X, 0.01f);
        Assert.Equal(200 - 20 - 30, rtl.Children[1].X, 0.01f);
    }

    [Fact]
    public void AnItemsFlexBaseSizeIsItsContentNotItsMinWidth()
    {
        // The first item's basis is 0 (no content); its min-width only clamps. 100 free points go 3:1.
        var root = Box(Style,
            Box(Style with { FlexGrow = 3, MinWidth = Pt(58) }),
            Box(Style with { FlexGrow = 1 }));

        var r = Layout(root, 100, 50);

        Assert.Equal(75, r.Children[0].Width, 0.01f);
        Assert.Equal(25, r.Children[1].Width, 0.01f);
    }
}
