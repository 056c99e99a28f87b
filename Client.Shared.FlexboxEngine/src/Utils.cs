/*
 * Public flexbox vocabulary: enums for direction, wrapping, justification, overflow, display,
 * positioning, layout direction and value units, plus a measure callback and the layout-engine
 * contract that takes a root node and viewport size and returns a layout result.
 */
using System.Runtime.CompilerServices;

namespace Client.Shared.FlexboxEngine
{
    public enum FlexDirection
    {
        Column,
        ColumnReverse,
        Row,
        RowReverse,
    }

    public enum FlexWrap
    {
        NoWrap,
        Wrap,
        WrapReverse,
    }

    public enum FlexJustify
    {
        FlexStart,
        Center,
        FlexEnd,
        SpaceBetween,
        SpaceAround,
    }

    public enum FlexOverflow
    {
        Visible,
        Hidden,
        Scroll,
    }

    public enum FlexDisplay
    {
        Flex,
        None,
    }

    public enum FlexPositionType
    {
        Relative,
        Absolute,
    }

    public enum FlexLayoutDirection
    {
        Inherit,
        Ltr,
        Rtl,
    }

    public enum FlexUnit
    {
        Undefined,
        Point,
        Percent,
        Auto,
    }

    /// <summary>
    /// Called with the available width and height, each paired with its own mode, and returns the
    /// size the content wants, so leaf content can be sized from outside the tree.
    /// </summary>
    public delegate FlexSize FlexMeasureFunc(float availableWidth, FlexMeasureMode widthMode, float availableHeight, FlexMeasureMode heightMode);

    public enum FlexMeasureMode
    {
        Undefined,
        Exactly,
        AtMost,
    }

    public interface IFlexLayoutEngine
    {
        /// <summary>
        /// The direction parameter defaults to Ltr, so callers that omit it get left-to-right
        /// layout.
        /// </summary>
        FlexLayoutResult CalculateLayout(FlexNode root, float viewportWidth, float viewportHeight, FlexLayoutDirection direction = FlexLayoutDirection.Ltr);
    }
}
