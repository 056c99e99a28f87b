/*
 * Overflow modes a style can hold; the defaults use Visible.
 */
namespace Client.Shared.FlexboxEngine;

public enum FlexOverflow
{
    Visible,
    Hidden,
    Scroll
}
