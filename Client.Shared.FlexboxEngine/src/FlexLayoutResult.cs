/*
 * Immutable computed layout for one node: position, size, and per-side margin, border and padding
 * sizes. Children holds nested results, so a whole tree comes back as one record, and every
 * property must be set at construction.
 */
using System.Collections.Generic;

namespace Client.Shared.FlexboxEngine
{
    public sealed record FlexLayoutResult
    {
        public required float X { get; init; }

        public required float Y { get; init; }

        public required float Width { get; init; }
        
        public required float Height { get; init; }

        public required FlexEdgeSizes Margin { get; init; }

        public required FlexEdgeSizes Border { get; init; }

        public required FlexEdgeSizes Padding { get; init; }

        public required IReadOnlyList<FlexLayoutResult> Children { get; init; }
    }
}
