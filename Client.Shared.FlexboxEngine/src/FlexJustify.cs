/*
 * How items share main-axis space; the default is FlexStart.
 */
namespace Client.Shared.FlexboxEngine;

public enum FlexJustify
{
    FlexStart,
    Center,
    FlexEnd,
    SpaceBetween,
    SpaceAround,
    SpaceEvenly
}
