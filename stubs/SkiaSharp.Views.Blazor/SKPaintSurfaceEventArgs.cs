// Stands in for SkiaSharp.Views.Blazor's SKPaintSurfaceEventArgs: the surface to paint and its size.
namespace SkiaSharp.Views.Blazor;

public class SKPaintSurfaceEventArgs : EventArgs
{
    public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info, SKImageInfo rawInfo)
    {
        Surface = surface;
        Info = info;
        RawInfo = rawInfo;
    }

    public SKSurface Surface { get; }

    /// <summary>The size the handler paints in (the element's size when pixel scaling is ignored).</summary>
    public SKImageInfo Info { get; }

    /// <summary>The size in device pixels.</summary>
    public SKImageInfo RawInfo { get; }
}
