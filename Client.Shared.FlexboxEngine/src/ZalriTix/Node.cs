using System.Collections.Generic;

namespace Client.Shared.FlexboxEngine.ZalriTix
{
    /// <summary>Only named by <see cref="LoggerFunc"/>; the engine has no per-node configuration.</summary>
    internal sealed class Config
    {
    }

    /// <summary>Physical edges; the values are the slots of the Style edge arrays and the layout arrays.</summary>
    internal enum Edge
    {
        Left,
        Top,
        Right,
        Bottom,
    }

    /// <summary>SpaceBetween and SpaceAround only act in align-content; for items they act as FlexStart, as does Baseline.</summary>
    internal enum Align
    {
        Auto,
        FlexStart,
        Center,
        FlexEnd,
        Stretch,
        Baseline,
        SpaceBetween,
        SpaceAround,
    }

    internal readonly struct FloatValue
    {
        internal readonly float Value;
        internal readonly Unit Unit;

        public FloatValue(float value, Unit unit)
        {
            Value = value;
            Unit = unit;
        }

        /// <summary>Points as they are, percent of <paramref name="reference"/>; NaN for auto, undefined, or a percent of NaN.</summary>
        internal float Resolve(float reference) => Unit switch
        {
            Unit.Point => Value,
            Unit.Percent => Value * reference / 100f,
            _ => float.NaN,
        };
    }

    internal readonly struct Size
    {
        internal readonly float Width;
        internal readonly float Height;

        public Size(float width, float height)
        {
            Width = width;
            Height = height;
        }
    }

    /// <summary>
    /// The mutable style of one node. Dimension arrays are indexed 0 = width, 1 = height; edge arrays by <see cref="Edge"/>.
    /// Undefined or auto sizes mean "from content"; undefined edges count as 0; an aspect ratio that is NaN or not positive means none.
    /// </summary>
    internal sealed class Style
    {
        internal Direction _direction;
        internal FlexDirection _flexDirection = FlexDirection.Column;
        internal Justify _justifyContent;
        internal Align _alignContent = Align.FlexStart;
        internal Align _alignItems = Align.Stretch;
        internal Align _alignSelf = Align.Auto;
        internal PositionType _positionType;
        internal Wrap _flexWrap;
        internal Overflow _overflow;
        internal Display _display;
        internal float _flexGrow;
        internal float _flexShrink;
        internal FloatValue _flexBasis = new(float.NaN, Unit.Auto);
        internal readonly FloatValue[] _dimensions = { new(float.NaN, Unit.Auto), new(float.NaN, Unit.Auto) };
        internal readonly FloatValue[] _minDimensions = new FloatValue[2];
        internal readonly FloatValue[] _maxDimensions = new FloatValue[2];
        internal readonly FloatValue[] _margin = new FloatValue[4];
        internal readonly FloatValue[] _padding = new FloatValue[4];
        internal readonly FloatValue[] _border = new FloatValue[4];
        internal readonly FloatValue[] _position = new FloatValue[4];
        internal float _aspectRatio = float.NaN;
        internal FloatValue _rowGap;
        internal FloatValue _columnGap;
    }

    internal sealed class Node
    {
        internal readonly List<Node> _children = new();
        internal MeasureFunc? _measure;
        internal Dictionary<(float, float, float, float, float, float, Direction, bool, bool), (float W, float H)>? _cache;
        internal float _minContent = float.NaN, _maxContent = float.NaN;

        // Computed layout: position relative to the parent's border box, border-box size, used edges.
        internal float _left, _top, _width, _height;
        internal readonly float[] _margin = new float[4];
        internal readonly float[] _border = new float[4];
        internal readonly float[] _padding = new float[4];

        public Style NodeStyle { get; } = new();

        public int ChildrenCount => _children.Count;

        public void SetMeasureFunc(MeasureFunc measureFunc) => _measure = measureFunc;

        public void AddChild(Node child) => _children.Add(child);

        public Node? GetChild(int index) => (uint)index < (uint)_children.Count ? _children[index] : null;

        /// <summary>Lays out the tree in a viewport; a NaN width or height leaves that side to the content.</summary>
        public void CalculateLayout(float width, float height, Direction direction) => FlexLayout.Run(this, width, height, direction);

        public float LayoutGetLeft() => _left;

        public float LayoutGetTop() => _top;

        public float LayoutGetWidth() => _width;

        public float LayoutGetHeight() => _height;

        public float LayoutGetMargin(Edge edge) => _margin[(int)edge];

        public float LayoutGetBorder(Edge edge) => _border[(int)edge];

        public float LayoutGetPadding(Edge edge) => _padding[(int)edge];
    }
}
