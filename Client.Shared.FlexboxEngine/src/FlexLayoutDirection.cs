/*
 * Layout direction a style carries; FlexStyleDefaults sets Inherit.
 */
namespace Client.Shared.FlexboxEngine;

public enum FlexLayoutDirection
{
    Inherit,
    LTR,
    RTL
}
