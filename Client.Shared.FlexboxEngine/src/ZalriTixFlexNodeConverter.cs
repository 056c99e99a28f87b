/*
 * Translates a flex layout description into a tree of ZalriTix engine nodes and reads the engine's
 * computed layout back into a result tree. ToZalriTixNode walks the description depth-first,
 * copying each style through ApplyStyle and the enum and unit mappers. It either wraps a measure
 * callback or recurses into children. ToFlexLayoutResult walks the engine tree in the same child
 * order and copies each node's position, size and edge sizes. It should run after the engine has
 * laid out the tree built here.
 */
using System;
using System.Collections.Generic;
using Client.Shared.FlexboxEngine.ZalriTix;

namespace Client.Shared.FlexboxEngine;

/// <summary>
/// Converts in both directions: ToZalriTixNode builds a fresh engine tree from the description, and
/// ToFlexLayoutResult reads the computed layout back out of that tree.
/// </summary>
internal static class ZalriTixFlexNodeConverter
{
    /// <summary>
    /// Builds one new engine node per description node, so the returned tree mirrors the
    /// description's shape and child order.
    /// </summary>
    internal static Node ToZalriTixNode(FlexNode flexNode)
    {
        var zalritixNode = new Node();

        // Copies the style first, so both the measured branch and the container branch receive
        // identical style data.
        ApplyStyle(zalritixNode.NodeStyle, flexNode.Style);

        // A node with a measure callback is treated as a leaf: its Children are never visited, so
        // any children it holds have no counterpart in the engine tree.
        if (flexNode.MeasureFunc != null)
        {
            // Copies the callback into a local, and the lambda captures that local rather than
            // reading flexNode each time it runs.
            var userMeasureFunc = flexNode.MeasureFunc;
            // The engine passes the node as the first argument and the lambda ignores it. It
            // converts both measure modes to the description's enum and copies the returned width
            // and height into an engine Size.
            zalritixNode.SetMeasureFunc(
                (_, width, widthMode, height, heightMode) =>
                {
                    var size = userMeasureFunc(
                        width,
                        ToFlexMeasureMode(widthMode),
                        height,
                        ToFlexMeasureMode(heightMode));

                    return new Size(size.Width, size.Height);
                });
        }
        else
        {
            // Children are added in enumeration order, which keeps the engine's child indices
            // equal to their positions in Children.
            foreach (var child in flexNode.Children)
                zalritixNode.AddChild(ToZalriTixNode(child));
        }

        return zalritixNode;
    }

    /// <summary>
    /// Recursively reads left, top, width, height and edge sizes for each node, building children
    /// before the parent's result object.
    /// </summary>
    internal static FlexLayoutResult ToFlexLayoutResult(Node node)
    {
        // Sizing the list to ChildrenCount avoids regrowth while it is filled.
        var children = new List<FlexLayoutResult>(node.ChildrenCount);
        for (var i = 0; i < node.ChildrenCount; i++)
        {
            // A null child at an index below ChildrenCount throws rather than producing a result
            // tree with a gap.
            var childNode = node.GetChild(i)
                ?? throw new InvalidOperationException(
                    $"ZalriTix.Node returned null child at index {i}; node tree is corrupted.");

            children.Add(ToFlexLayoutResult(childNode));
        }

        // X and Y come from the engine's left and top values.
        return new FlexLayoutResult
        {
            X = node.LayoutGetLeft(),
            Y = node.LayoutGetTop(),
            Width = node.LayoutGetWidth(),
            Height = node.LayoutGetHeight(),

            Margin = new FlexEdgeSizes(
                node.LayoutGetMargin(Edge.Left),
                node.LayoutGetMargin(Edge.Top),
                node.LayoutGetMargin(Edge.Right),
                node.LayoutGetMargin(Edge.Bottom)),

            Border = new FlexEdgeSizes(
                node.LayoutGetBorder(Edge.Left),
                node.LayoutGetBorder(Edge.Top),
                node.LayoutGetBorder(Edge.Right),
                node.LayoutGetBorder(Edge.Bottom)),

            Padding = new FlexEdgeSizes(
                node.LayoutGetPadding(Edge.Left),
                node.LayoutGetPadding(Edge.Top),
                node.LayoutGetPadding(Edge.Right),
                node.LayoutGetPadding(Edge.Bottom)),

            Children = children
        };
    }

    /// <summary>
    /// Writes every supported style field unconditionally, so the engine's own defaults are
    /// replaced by whatever the description holds. The dimension arrays use index 0 for width and
    /// index 1 for height.
    /// </summary>
    private static void ApplyStyle(Style style, FlexStyle flexStyle)
    {
        style._direction = ToZalriTixDirection(flexStyle.Direction);
        style._flexDirection = ToZalriTixFlexDirection(flexStyle.FlexDirection);
        style._justifyContent = ToZalriTixJustify(flexStyle.JustifyContent);
        style._alignContent = ToZalriTixAlign(flexStyle.AlignContent);
        style._alignItems = ToZalriTixAlign(flexStyle.AlignItems);
        style._alignSelf = ToZalriTixAlign(flexStyle.AlignSelf);
        style._positionType = ToZalriTixPositionType(flexStyle.PositionType);
        style._flexWrap = ToZalriTixWrap(flexStyle.FlexWrap);
        style._overflow = ToZalriTixOverflow(flexStyle.Overflow);
        style._display = ToZalriTixDisplay(flexStyle.Display);

        style._flexGrow = flexStyle.FlexGrow;
        style._flexShrink = flexStyle.FlexShrink;
        style._flexBasis = ToFloatValue(flexStyle.FlexBasis);

        // Width goes to index 0 and height to index 1; min and max sizes below follow the same
        // order.
        style._dimensions[0] = ToFloatValue(flexStyle.Width);
        style._dimensions[1] = ToFloatValue(flexStyle.Height);

        style._minDimensions[0] = ToFloatValue(flexStyle.MinWidth);
        style._minDimensions[1] = ToFloatValue(flexStyle.MinHeight);

        style._maxDimensions[0] = ToFloatValue(flexStyle.MaxWidth);
        style._maxDimensions[1] = ToFloatValue(flexStyle.MaxHeight);

        // Margin, padding, border and position are each written as four edges through ApplyEdges.
        ApplyEdges(style._margin, flexStyle.Margin);
        ApplyEdges(style._padding, flexStyle.Padding);
        ApplyEdges(style._border, flexStyle.Border);
        ApplyEdges(style._position, flexStyle.Position);

        // The aspect ratio is a plain number with no unit, so it is copied without conversion.
        style._aspectRatio = flexStyle.AspectRatio;

        // The row gap and the column gap are converted separately, each keeping its own unit.
        style._rowGap = ToFloatValue(flexStyle.Gap.Row);
        style._columnGap = ToFloatValue(flexStyle.Gap.Column);
    }

    /// <summary>
    /// Uses the index order Left=0, Top=1, Right=2, Bottom=3, which matches the order
    /// ToFlexLayoutResult reads edges back. The target array must hold at least four entries.
    /// </summary>
    private static void ApplyEdges(FloatValue[] target, FlexEdges edges)
    {
        target[0] = ToFloatValue(edges.Left);
        target[1] = ToFloatValue(edges.Top);
        target[2] = ToFloatValue(edges.Right);
        target[3] = ToFloatValue(edges.Bottom);
    }

    /// <summary>
    /// Keeps the number as it is and converts only the unit; for example, 50 with FlexUnit.Percent
    /// becomes FloatValue(50, Unit.Percent).
    /// </summary>
    private static FloatValue ToFloatValue(FlexValue value)
    {
        return new FloatValue(value.Value, ToZalriTixUnit(value.Unit));
    }

    /// <summary>
    /// This mapper is internal, so code outside this class can use it. Like the other style
    /// mappers, it throws for any value that has no matching case, such as an out-of-range cast
    /// integer.
    /// </summary>
    internal static Direction ToZalriTixDirection(FlexLayoutDirection value)
        => value switch
        {
            FlexLayoutDirection.Inherit => Direction.Inherit,
            FlexLayoutDirection.Ltr => Direction.Ltr,
            FlexLayoutDirection.Rtl => Direction.Rtl,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };

    /// <summary>
    /// Both namespaces define a FlexDirection type, so the names are fully qualified to tell them
    /// apart.
    /// </summary>
    private static ZalriTix.FlexDirection ToZalriTixFlexDirection(Client.Shared.FlexboxEngine.FlexDirection value)
        => value switch
        {
            Client.Shared.FlexboxEngine.FlexDirection.Column => ZalriTix.FlexDirection.Column,
            Client.Shared.FlexboxEngine.FlexDirection.ColumnReverse => ZalriTix.FlexDirection.ColumnReverse,
            Client.Shared.FlexboxEngine.FlexDirection.Row => ZalriTix.FlexDirection.Row,
            Client.Shared.FlexboxEngine.FlexDirection.RowReverse => ZalriTix.FlexDirection.RowReverse,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };

    /// <summary>
    /// Maps five justify values one to one; any other value throws.
    /// </summary>
    private static Justify ToZalriTixJustify(FlexJustify value)
        => value switch
        {
            FlexJustify.FlexStart => Justify.FlexStart,
            FlexJustify.Center => Justify.Center,
            FlexJustify.FlexEnd => Justify.FlexEnd,
            FlexJustify.SpaceBetween => Justify.SpaceBetween,
            FlexJustify.SpaceAround => Justify.SpaceAround,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };

    /// <summary>
    /// One mapper serves alignContent, alignItems and alignSelf, so adding a case here affects all
    /// three.
    /// </summary>
    private static Align ToZalriTixAlign(FlexAlign value)
        => value switch
        {
            FlexAlign.Auto => Align.Auto,
            FlexAlign.FlexStart => Align.FlexStart,
            FlexAlign.Center => Align.Center,
            FlexAlign.FlexEnd => Align.FlexEnd,
            FlexAlign.Stretch => Align.Stretch,
            FlexAlign.Baseline => Align.Baseline,
            FlexAlign.SpaceBetween => Align.SpaceBetween,
            FlexAlign.SpaceAround => Align.SpaceAround,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };

    /// <summary>
    /// Only relative and absolute positioning are mapped.
    /// </summary>
    private static PositionType ToZalriTixPositionType(FlexPositionType value)
        => value switch
        {
            FlexPositionType.Relative => PositionType.Relative,
            FlexPositionType.Absolute => PositionType.Absolute,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };

    /// <summary>
    /// Wrap values map by name, including WrapReverse.
    /// </summary>
    private static Wrap ToZalriTixWrap(FlexWrap value)
        => value switch
        {
            FlexWrap.NoWrap => Wrap.NoWrap,
            FlexWrap.Wrap => Wrap.Wrap,
            FlexWrap.WrapReverse => Wrap.WrapReverse,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };

    /// <summary>
    /// Overflow values map by name; unmatched values throw.
    /// </summary>
    private static Overflow ToZalriTixOverflow(FlexOverflow value)
        => value switch
        {
            FlexOverflow.Visible => Overflow.Visible,
            FlexOverflow.Hidden => Overflow.Hidden,
            FlexOverflow.Scroll => Overflow.Scroll,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };

    /// <summary>
    /// Display maps only Flex and None.
    /// </summary>
    private static Display ToZalriTixDisplay(FlexDisplay value)
        => value switch
        {
            FlexDisplay.Flex => Display.Flex,
            FlexDisplay.None => Display.None,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };

    /// <summary>
    /// Undefined and Auto are kept as separate units, so an unset value and an automatic value stay
    /// distinct in the engine.
    /// </summary>
    private static Unit ToZalriTixUnit(FlexUnit value)
        => value switch
        {
            FlexUnit.Undefined => Unit.Undefined,
            FlexUnit.Point => Unit.Point,
            FlexUnit.Percent => Unit.Percent,
            FlexUnit.Auto => Unit.Auto,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };

    /// <summary>
    /// Unlike the style mappers, an unmatched engine mode falls back to Undefined instead of
    /// throwing, so the user's measure callback always receives a valid mode.
    /// </summary>
    private static FlexMeasureMode ToFlexMeasureMode(MeasureMode value)
        => value switch
        {
            MeasureMode.Undefined => FlexMeasureMode.Undefined,
            MeasureMode.Exactly => FlexMeasureMode.Exactly,
            MeasureMode.AtMost => FlexMeasureMode.AtMost,
            _ => FlexMeasureMode.Undefined
        };
}
