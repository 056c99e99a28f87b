/*
 * A float tagged with its unit; Auto and Undefined both store NaN.
 */
namespace Client.Shared.FlexboxEngine;

public readonly record struct FlexValue(float Value, FlexUnit Unit)
{
    /// <summary>
    /// Record equality uses float.Equals, which treats NaN as equal, so Auto == Auto.
    /// </summary>
    public static FlexValue Auto => new(float.NaN, FlexUnit.Auto);
    public static FlexValue Undefined => new(float.NaN, FlexUnit.Undefined);
    public static FlexValue Point(float value) => new(value, FlexUnit.Point);
    public static FlexValue Percent(float value) => new(value, FlexUnit.Percent);

    public bool IsUndefined => Unit == FlexUnit.Undefined;
    public bool IsAuto => Unit == FlexUnit.Auto;
}
