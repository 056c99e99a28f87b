/*
 * Immutable per-side float sizes, used by layout results for margin, border and padding.
 */
namespace Client.Shared.FlexboxEngine
{
    public readonly record struct FlexEdgeSizes(float Left, float Top, float Right, float Bottom);

}
