/*
 * Per-side style values for left, top, right and bottom, with helpers for an all-undefined set or
 * one value on every side.
 */
namespace Client.Shared.FlexboxEngine
{
    public readonly record struct FlexEdges(FlexValue Left, FlexValue Top, FlexValue Right, FlexValue Bottom)
    {
        public static FlexEdges AllUndefined => new FlexEdges(FlexValue.Undefined, FlexValue.Undefined, FlexValue.Undefined, FlexValue.Undefined);

        public static FlexEdges Uniform(FlexValue value)
        {
            return new FlexEdges(value, value, value, value);
        }
    }

}
