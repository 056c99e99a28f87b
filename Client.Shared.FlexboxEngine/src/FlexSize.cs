/*
 * Immutable width and height pair in float units.
 */
namespace Client.Shared.FlexboxEngine
{
    public readonly record struct FlexSize(float Width, float Height);
}
