/*
 * Positioning mode of an item; FlexStyleDefaults picks Relative.
 */
namespace Client.Shared.FlexboxEngine;

public enum FlexPositionType
{
    Relative,
    Absolute
}
