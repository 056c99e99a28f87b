/*
 * Unit tag that tells how a FlexValue's float is read.
 */
namespace Client.Shared.FlexboxEngine;

public enum FlexUnit
{
    Undefined,
    Point,
    Percent,
    Auto
}
