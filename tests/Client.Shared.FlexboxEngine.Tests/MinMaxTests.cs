/*
 * Checks how min and max sizes interact with flexible lengths. Clamped items freeze and pass the
 * leftover space to their siblings, shrinking is weighted by base size, and padding plus border
 * set a floor. A second class covers the automatic minimum: an item with visible overflow keeps at
 * least its content size along the main axis unless a min size or a specified size overrides it.
 * That class reuses the five-word Text measurer from MeasuredLeafTests.
 */
using static Client.Shared.FlexboxEngine.Tests.Flex;

namespace Client.Shared.FlexboxEngine.Tests;

public class MinMaxTests
{
    [Fact]
    public void MaxWidthFreezesAGrowingItemAndTheRestGoesToTheOthers()
    {
        // Split evenly, the 300 free points would give 150 each. The first item is capped at 50
        // and frozen, so the remaining 250 goes to the second.
        var root = Box(Style,
            Box(Style with { FlexGrow = 1, MaxWidth = Pt(50) }),
            Box(Style with { FlexGrow = 1 }));

        var r = Layout(root, 300, 100);

        AssertRect(r.Children[0], 0, 0, 50, 100);
        AssertRect(r.Children[1], 50, 0, 250, 100);
    }

    [Fact]
    public void MinWidthStopsAShrinkingItem()
    {
        // 200 in a 100 wide row overflows by 100, and equal shrinking would leave 50 each. The
        // first stops at its 80 minimum and the second absorbs the rest, down to 20. Neither child
        // sets FlexShrink, yet both shrink.
        var root = Box(Style,
            Box(Style with { Width = Pt(100), MinWidth = Pt(80) }),
            Box(Style with { Width = Pt(100) }));

        var r = Layout(root, 100, 100);

        AssertRect(r.Children[0], 0, 0, 80, 100);
        AssertRect(r.Children[1], 80, 0, 20, 100);
    }

    [Fact]
    public void ShrinkIsWeightedByTheBaseSize()
    {
        var root = Box(Style, Box(Style with { Width = Pt(100) }), Box(Style with { Width = Pt(300), FlexShrink = 1 }));

        var r = Layout(root, 200, 100);

        // 200 too much, taken 1:3.
        Assert.Equal(50, r.Children[0].Width, 0.01f);
        Assert.Equal(150, r.Children[1].Width, 0.01f);
    }

    [Fact]
    public void ZeroShrinkOverflows()
    {
        // The 100 point overflow falls entirely on the second item, the only one allowed to
        // shrink: 150 - 100 = 50.
        var root = Box(Style, Box(Style with { Width = Pt(150), FlexShrink = 0 }), Box(Style with { Width = Pt(150) }));

        var r = Layout(root, 200, 100);

        Assert.Equal(150, r.Children[0].Width, 0.01f);
        Assert.Equal(50, r.Children[1].Width, 0.01f);
    }

    [Fact]
    public void FlexBasisOverridesWidthAndGrowAddsToIt()
    {
        // The first basis of 20 replaces its 500 width. The free space is 200 - 20 - 60 = 120,
        // split 60 each, giving 80 and 120.
        var root = Box(Style,
            Box(Style with { Width = Pt(500), FlexBasis = Pt(20), FlexGrow = 1 }),
            Box(Style with { FlexBasis = Pt(60), FlexGrow = 1 }));

        var r = Layout(root, 200, 100);

        Assert.Equal(80, r.Children[0].Width, 0.01f);
        Assert.Equal(120, r.Children[1].Width, 0.01f);
    }

    [Fact]
    public void MinAndMaxClampFixedSizesAndTheMinWins()
    {
        // The first child's width rises to its 40 minimum and its height drops to its 60 maximum.
        // The second has a min of 30 above its max of 20, and the result is 30.
        var root = Box(Style with { AlignItems = FlexAlign.FlexStart },
            Box(Style with { Width = Pt(10), Height = Pt(500), MinWidth = Pt(40), MaxHeight = Pt(60) }),
            Box(Style with { Width = Pt(10), Height = Pt(10), MinHeight = Pt(30), MaxHeight = Pt(20) }));

        var r = Layout(root, 300, 100);

        AssertRect(r.Children[0], 0, 0, 40, 60);
        Assert.Equal(30, r.Children[1].Height, 0.01f);
    }

    [Fact]
    public void ContainerMinAndMaxBoundItsContentSize()
    {
        var column = Style with { FlexDirection = FlexDirection.Column };

        // A column holding only a 10 high item still reaches its 50 min height under a NaN
        // viewport.
        var atLeast = Layout(Box(column with { MinHeight = Pt(50) }, Sized(10, 10)), float.NaN, float.NaN);
        Assert.Equal(50, atLeast.Height, 0.01f);

        // Capped at 100, the column's three 40 high items shrink to fit.
        var atMost = Layout(Box(column with { MaxHeight = Pt(100) }, Sized(10, 40), Sized(10, 40), Sized(10, 40)), float.NaN, float.NaN);
        Assert.Equal(100, atMost.Height, 0.01f);
        // The overflow is 120 - 100 = 20. Taking 20 / 3 from each item leaves 33.33.
        Assert.All(atMost.Children, c => Assert.Equal(33.33f, c.Height, 0.01f));
    }

    [Fact]
    public void PaddingAndBorderAreTheSmallestSize()
    {
        // Padding of 4 + 4 and border of 1 + 1 make 10. Neither the specified width of 5 nor the
        // pressure from the 500 wide sibling can take the box below 10.
        var root = Box(Style, Box(Style with
        {
            Width = Pt(5),
            Padding = FlexEdges.Uniform(Pt(4)),
            Border = FlexEdges.Uniform(Pt(1)),
            FlexShrink = 1,
        }), Box(Style with { Width = Pt(500) }));

        var r = Layout(root, 100, 100);

        Assert.Equal(10, r.Children[0].Width, 0.01f);
    }
}

/// <summary>
/// CSS 4.5: an item that does not scroll (overflow visible) will not shrink below its content (min-content along a
/// row, its content height down a column) unless a min size is set; hidden and scroll items shrink freely.
/// </summary>
public class AutomaticMinimumTests
{
    /// <summary>
    /// Each call builds a fresh Text measurer with five 100 wide words: 500 wide at most and 100 at
    /// least.
    /// </summary>
    private static FlexNode Words(FlexOverflow overflow) =>
        FlexNode.Leaf(Style with { Overflow = overflow }, new MeasuredLeafTests.Text().Measure);

    [Theory]
    [InlineData(FlexOverflow.Visible, 100)]
    [InlineData(FlexOverflow.Hidden, 50)]
    [InlineData(FlexOverflow.Scroll, 50)]
    public void TextShrinksToItsLongestWordUnlessItClips(FlexOverflow overflow, float width)
    {
        // The 100 wide unshrinkable box leaves 50 of the 150 row. Visible text keeps its 100
        // min-content width and overflows, pushing the box to X 100. Hidden and scroll text shrink
        // to 50.
        var root = Box(Style with { AlignItems = FlexAlign.FlexStart }, Words(overflow), Box(Style with { Width = Pt(100), FlexShrink = 0 }));

        var r = Layout(root, 150, 200);

        Assert.Equal(width, r.Children[0].Width, 0.01f);
        Assert.Equal(width, r.Children[1].X, 0.01f);
    }

    [Fact]
    public void AnExplicitMinWidthReplacesTheAutomaticOne()
    {
        // Setting MinWidth to 0 removes the automatic minimum, so the text shrinks to the 50 left
        // beside the box.
        var root = Box(Style, FlexNode.Leaf(Style with { MinWidth = Pt(0) }, new MeasuredLeafTests.Text().Measure),
            Box(Style with { Width = Pt(100), FlexShrink = 0 }));

        Assert.Equal(50, Layout(root, 150, 200).Children[0].Width, 0.01f);
    }

    [Fact]
    public void ABoxDoesNotShrinkBelowItsChildrenButItsSpecifiedSizeCapsThat()
    {
        // The first box keeps its children's 60 + 60 = 120. The second box's automatic minimum is
        // capped by its 50 width despite its 80 wide child. The third box has no content and
        // shrinks all the way to 0.
        var root = Box(Style,
            Box(Style, Sized(60, 10), Sized(60, 10)),
            Box(Style with { Width = Pt(50) }, Sized(80, 10)),
            Box(Style with { Width = Pt(100) }));

        var r = Layout(root, 100, 50);

        Assert.Equal(120, r.Children[0].Width, 0.01f);
        Assert.Equal(50, r.Children[1].Width, 0.01f);
        Assert.Equal(0, r.Children[2].Width, 0.01f);
    }

    [Fact]
    public void AScrollingPaneBetweenAHeaderAndAFooterTakesTheRestOfAColumn()
    {
        // "flex: 1": grow from a zero basis.
        FlexNode Pane(FlexOverflow overflow) => Box(Style with { FlexGrow = 1, FlexBasis = Pt(0), Overflow = overflow, FlexDirection = FlexDirection.Column },
            Sized(10, 500));
        // The bars cannot shrink, so they keep 20 and 30, leaving 200 - 50 = 150 for the pane.
        FlexNode Bar(float height) => Box(Style with { Height = Pt(height), FlexShrink = 0 });
        FlexNode Page(FlexOverflow overflow) => Box(Style with { FlexDirection = FlexDirection.Column }, Bar(20), Pane(overflow), Bar(30));

        // The scrolling pane has no automatic minimum, so it takes exactly the 150 left and the
        // footer starts at 20 + 150.
        var scrolling = Layout(Page(FlexOverflow.Scroll), 100, 200);
        AssertRect(scrolling.Children[1], 0, 20, 100, 150);
        Assert.Equal(170, scrolling.Children[2].Y, 0.01f);

        // With visible overflow, the pane's automatic minimum is its 500 high content. It grows
        // past the page, and the footer lands at 20 + 500 = 520.
        var visible = Layout(Page(FlexOverflow.Visible), 100, 200);
        AssertRect(visible.Children[1], 0, 20, 100, 500);
        Assert.Equal(520, visible.Children[2].Y, 0.01f);
    }
}
