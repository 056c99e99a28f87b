/*
 * Internal counterparts of the public flexbox enums inside the ZalriTix namespace, plus callback
 * delegates for measuring, baseline lookup, printing and logging. Unlike the public measure
 * delegate, MeasureFunc and BaselineFunc also receive the Node being processed. Several enums pin
 * their first member to zero, so a default-initialized field of that type holds that member.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Client.Shared.FlexboxEngine.ZalriTix
{
    internal delegate Size MeasureFunc(Node node, float width, MeasureMode widthMode, float height, MeasureMode heightMode);

    internal delegate float BaselineFunc(Node node, float width, float height);

    internal delegate void PrintFunc(Node node);

    internal enum LogLevel
    {
        Error,
        Warn,
        Info,
        Debug,
        Verbose,
        Fatal,
    }

    /// <summary>
    /// Gets the active Config, the Node (if any) and a level, then a format string with params
    /// arguments in the usual C# formatting style, and returns an int.
    /// </summary>
    internal delegate int LoggerFunc(Config config, Node node, LogLevel level, string format, params object[] args);

    internal enum PrintOptions
    {
        Layout,
        Style,
        Children,
    }

    internal enum NodeType
    {
        Default,
        Text,
    }

    internal enum MeasureMode
    {
        Undefined = 0,
        Exactly,
        AtMost,
        /// <summary>
        /// Set to -1, below the zero-valued Undefined, so it is not the default value of the type.
        /// </summary>
        NeverUsed1 = -1,
    }

    internal enum Direction
    {
        Inherit = 0,
        Ltr,
        Rtl,
        /// <summary>
        /// As in MeasureMode, -1 keeps this member apart from the zero-valued Inherit default.
        /// </summary>
        NeverUsed1 = -1,
    }

    internal enum FlexDirection
    {
        Column,
        ColumnReverse,
        Row,
        RowReverse,
    }

    internal enum Wrap
    {
        NoWrap = 0,
        Wrap,
        WrapReverse,
    }

    internal enum Overflow
    {
        Visible = 0,
        Hidden,
        Scroll,
    }

    internal enum Display
    {
        Flex = 0,
        None,
    }

    internal enum PositionType
    {
        Relative = 0,
        Absolute,
    }

    /// <summary>
    /// Width is 0 and Height is 1, so a value of this enum can index a two-element per-axis array.
    /// </summary>
    internal enum Dimension
    {
        Width,
        Height,
    }

    internal enum Unit
    {
        Undefined = 0,
        Point,
        Percent,
        Auto,
    }

    internal enum Justify
    {
        FlexStart,
        Center,
        FlexEnd,
        SpaceBetween,
        SpaceAround,
    }

    internal enum ExperimentalFeature
    {
        WebFlexBasis,
    }
}
