/*
 * Checks how percentages resolve. Sizes resolve against the parent's content box, padding and
 * margin against the width on every side, flex basis and gaps against the main size, and min and
 * max like sizes. A percentage of an indefinite size falls back to auto. A flexed item's final
 * size becomes the base for its children's percentages.
 */
using static Client.Shared.FlexboxEngine.Tests.Flex;

namespace Client.Shared.FlexboxEngine.Tests;

public class PercentTests
{
    [Fact]
    public void PercentSizesResolveAgainstTheParentsContentBox()
    {
        // The 500 by 300 viewport minus 50 padding per side leaves 400 by 200, so the 50% width is
        // 200 and the 25% height is 50.
        var root = Box(Style with { Padding = FlexEdges.Uniform(Pt(50)), AlignItems = FlexAlign.FlexStart },
            Box(Style with { Width = Pct(50), Height = Pct(25) }));

        var r = Layout(root, 500, 300);

        AssertRect(r.Children[0], 50, 50, 200, 50);
    }

    [Fact]
    public void PercentPaddingAndMarginResolveAgainstTheWidth()
    {
        // Top and bottom also resolve against the 400 width: 10% gives 40 padding and 5% gives 20
        // margin on every side. With no content, the box is 40 + 40 = 80 square.
        var root = Box(Style with { AlignItems = FlexAlign.FlexStart },
            Box(Style with { Padding = FlexEdges.Uniform(Pct(10)), Margin = FlexEdges.Uniform(Pct(5)) }));

        var r = Layout(root, 400, 200);

        var child = r.Children[0];
        Assert.Equal(new FlexEdgeSizes(40, 40, 40, 40), child.Padding);
        Assert.Equal(new FlexEdgeSizes(20, 20, 20, 20), child.Margin);
        AssertRect(child, 20, 20, 80, 80);
    }

    [Fact]
    public void PercentFlexBasisAndGap()
    {
        // Against the 200 width, bases of 30% and 20% give 60 and 40, and the 10% gap is 20, so
        // the second item starts at 60 + 20 = 80.
        var root = Box(Style with { Gap = FlexGap.Uniform(Pct(10)) },
            Box(Style with { FlexBasis = Pct(30) }),
            Box(Style with { FlexBasis = Pct(20) }));

        var r = Layout(root, 200, 100);

        AssertRect(r.Children[0], 0, 0, 60, 100);
        AssertRect(r.Children[1], 80, 0, 40, 100);
    }

    [Fact]
    public void PercentMinAndMax()
    {
        // 25% of 400 caps the growing item at 100, and 50% holds the other item at 200.
        var root = Box(Style,
            Box(Style with { FlexGrow = 1, MaxWidth = Pct(25) }),
            Box(Style with { MinWidth = Pct(50) }));

        var r = Layout(root, 400, 100);

        Assert.Equal(100, r.Children[0].Width, 0.01f);
        Assert.Equal(200, r.Children[1].Width, 0.01f);
    }

    [Fact]
    public void PercentOfAnIndefiniteSizeActsAsAuto()
    {
        // The root's height comes from its content, so the child's 50% height is auto: its content's 30.
        var root = Box(Style with { AlignItems = FlexAlign.FlexStart },
            Box(Style with { Height = Pct(50) }, Sized(10, 30)));

        var r = Layout(root, 200, float.NaN);

        Assert.Equal(30, r.Height, 0.01f);
        Assert.Equal(30, r.Children[0].Height, 0.01f);
    }

    [Fact]
    public void PercentsInsideAFlexedItemResolveAgainstItsFlexedSize()
    {
        // The growing item takes 300 - 100 = 200 and is stretched to 100 high, so its child's 50%
        // sides resolve to 100 by 50.
        var root = Box(Style,
            Box(Style with { FlexGrow = 1, AlignItems = FlexAlign.FlexStart }, Box(Style with { Width = Pct(50), Height = Pct(50) })),
            Sized(100, 10));

        var r = Layout(root, 300, 100);

        AssertRect(r.Children[0], 0, 0, 200, 100);
        AssertRect(r.Children[0].Children[0], 0, 0, 100, 50);
    }
}
