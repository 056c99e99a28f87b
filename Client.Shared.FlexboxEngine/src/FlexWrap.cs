/*
 * Line-wrapping mode for a container's children; NoWrap is the default.
 */
namespace Client.Shared.FlexboxEngine;

public enum FlexWrap
{
    NoWrap,
    Wrap,
    WrapReverse
}
