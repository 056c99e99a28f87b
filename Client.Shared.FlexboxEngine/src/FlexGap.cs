/*
 * Row and column gap style values; Zero sets both to zero points, whereas FlexEdges.AllUndefined
 * leaves every side undefined.
 */
namespace Client.Shared.FlexboxEngine
{
    public readonly record struct FlexGap(FlexValue Row, FlexValue Column)
    {
        public static FlexGap Zero => new FlexGap(FlexValue.Point(0), FlexValue.Point(0));

        public static FlexGap Uniform(FlexValue value)
        {
            return new FlexGap(value, value);
        }

    }

}
