/*
 * Describes an input layout tree in which each node pairs a style with either child nodes or a
 * measure callback, never both. The constructor enforces this, and the Container and Leaf
 * factories build each kind.
 */
using System;
using System.Collections.Generic;

namespace Client.Shared.FlexboxEngine
{
    public sealed class FlexNode
    {
        public FlexStyle Style { get; }

        public IReadOnlyList<FlexNode> Children { get; }

        public FlexMeasureFunc? MeasureFunc { get; }

        public FlexNode(FlexStyle style, IReadOnlyList<FlexNode> children, FlexMeasureFunc? measureFunc = null)
        {
            ArgumentNullException.ThrowIfNull(children);

            if (measureFunc != null && children.Count > 0)
            {
                throw new ArgumentException(
                    "A FlexNode with a MeasureFunc must be a leaf (no children). Use FlexNode.Leaf for measured leaves and FlexNode.Container for containers.",
                    nameof(measureFunc));
            }

            Style = style;
            // Stores the given list reference, so later changes to the caller's list or params
            // array show through Children.
            Children = children;
            MeasureFunc = measureFunc;
        }

        public static FlexNode Container(FlexStyle style, params FlexNode[] children)
        {
            return new FlexNode(style, children);
        }

        /// <summary>
        /// Leaves get an empty child array, so the constructor's leaf check always passes here.
        /// </summary>
        public static FlexNode Leaf(FlexStyle style, FlexMeasureFunc measureFunc)
        {
            return new FlexNode(style, Array.Empty<FlexNode>(), measureFunc);
        }
    }
}
