/*
 * Holds all layout settings of one node in an immutable record and supplies one baseline instance
 * with CSS-like defaults. Enum properties choose modes, FlexValue properties pair a number with
 * its unit, and Margin, Padding, Border, Position and Gap group further settings. A style can
 * start from FlexStyleDefaults.Default and change single fields with a with-expression. Record
 * equality compares every property.
 */
namespace Client.Shared.FlexboxEngine;

public sealed record FlexStyle
{
    public FlexLayoutDirection Direction { get; init; }
    public FlexDirection FlexDirection { get; init; }
    public FlexJustify JustifyContent { get; init; }
    public FlexAlign AlignContent { get; init; }
    public FlexAlign AlignItems { get; init; }
    public FlexAlign AlignSelf { get; init; }
    public FlexPositionType PositionType { get; init; }
    public FlexWrap FlexWrap { get; init; }
    public FlexOverflow Overflow { get; init; }
    public FlexDisplay Display { get; init; }

    public float FlexGrow { get; init; }
    public float FlexShrink { get; init; }
    public FlexValue FlexBasis { get; init; }

    public FlexValue Width { get; init; }
    public FlexValue Height { get; init; }

    public FlexValue MinWidth { get; init; }
    public FlexValue MinHeight { get; init; }
    public FlexValue MaxWidth { get; init; }
    public FlexValue MaxHeight { get; init; }

    public FlexEdges Margin { get; init; }
    public FlexEdges Padding { get; init; }
    public FlexEdges Border { get; init; }
    public FlexEdges Position { get; init; }

    public FlexGap Gap { get; init; }

    /// <summary>
    /// The default is NaN, not 0, and NaN never equals itself under ==, so a test for an unset
    /// ratio needs float.IsNaN.
    /// </summary>
    public float AspectRatio { get; init; }
}

public static class FlexStyleDefaults
{
    /// <summary>
    /// This is one shared instance, and init-only properties keep it unchanged. A bare new
    /// FlexStyle() is not the same: its FlexShrink is 0, its AlignSelf is Stretch, its AspectRatio
    /// is 0, and its sizes are (0, Undefined) instead of Auto.
    /// </summary>
    public static FlexStyle Default { get; } = new FlexStyle
    {
        Direction = FlexLayoutDirection.Inherit,
        FlexDirection = FlexDirection.Row,
        JustifyContent = FlexJustify.FlexStart,
        AlignContent = FlexAlign.Stretch,
        AlignItems = FlexAlign.Stretch,
        AlignSelf = FlexAlign.Auto,
        PositionType = FlexPositionType.Relative,
        FlexWrap = FlexWrap.NoWrap,
        Overflow = FlexOverflow.Visible,
        Display = FlexDisplay.Flex,
        FlexGrow = 0f,
        FlexShrink = 1f,
        FlexBasis = FlexValue.Auto,
        Width = FlexValue.Auto,
        Height = FlexValue.Auto,
        MinWidth = FlexValue.Undefined,
        MinHeight = FlexValue.Undefined,
        MaxWidth = FlexValue.Undefined,
        MaxHeight = FlexValue.Undefined,
        Margin = FlexEdges.AllUndefined,
        Padding = FlexEdges.AllUndefined,
        Border = FlexEdges.AllUndefined,
        Position = FlexEdges.AllUndefined,
        Gap = FlexGap.Zero,
        AspectRatio = float.NaN
    };
}
