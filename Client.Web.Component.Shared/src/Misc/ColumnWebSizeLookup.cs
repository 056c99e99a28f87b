/*
 * Maps column size modes to pixel widths, using base widths of 50, 200 and 400 multiplied by a
 * scale factor; any other mode falls back to the medium width.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Table;

namespace Client.Web.Component.Shared.Misc;

public class ColumnWebSizeLookup : IColumnSizeLookup
{
    private const int SmallColumnSize = 50;
    private const int MediumColumnSize = 200;
    private const int LargeColumnSize = 400;
    
    public static IColumnSizeLookup WebSizeLookup(float scaleFactor)
    {
        // Each product is truncated toward zero, e.g. a factor of 1.25 gives 62, 250 and 500.
        return new ColumnWebSizeLookup((int)(SmallColumnSize * scaleFactor), (int)(MediumColumnSize * scaleFactor), (int)(LargeColumnSize * scaleFactor));
    }
    
    public ColumnWebSizeLookup(int minSizeForSmall, int minSizeForMedium, int minSizeForLarge)
    {
        MinSizeForSmall = minSizeForSmall;
        MinSizeForMedium = minSizeForMedium;
        MinSizeForLarge = minSizeForLarge;
    }

    public int MinSizeForSmall { get; }
    public int MinSizeForMedium { get; }
    public int MinSizeForLarge { get; }

    public int SizeFor(ColumnSizeMode size)
    {
        return size switch
        {
            ColumnSizeMode.Small => MinSizeForSmall,
            ColumnSizeMode.Medium => MinSizeForMedium,
            ColumnSizeMode.Large => MinSizeForLarge,
            _ => MinSizeForMedium
        };
    }
}
