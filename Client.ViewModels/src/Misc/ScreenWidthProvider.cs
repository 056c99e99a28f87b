/*
 * Keeps the last width handed over in a measure spec and returns it on request; before any spec
 * arrives, ScreenWidth returns zero.
 */
using ElbeRix.Flow.Client.Presenter.Shared;

namespace Client.ViewModels.Misc;

public readonly struct MeasureSpec(int width)
{
    public int Width { get; } = width;
}

public class ScreenWidthProvider : IScreenWidthProvider
{
    private int _screenWidth;

    public int ScreenWidth() => _screenWidth;

    public void SetMeasureSpecs(MeasureSpec measureSpec)
    {
        _screenWidth = measureSpec.Width; 
    }
}
