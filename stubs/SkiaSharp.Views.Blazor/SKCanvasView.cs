// Stands in for SkiaSharp.Views.Blazor's SKCanvasView: each render paints through OnPaintSurface into an
// SKSurface of the element's size (its width and height attributes, else the HTML canvas default 300 x 150)
// and shows the result as a PNG image; other attributes and event handlers go onto that image. The image is
// shown at one device pixel per CSS pixel, so IgnorePixelScaling changes nothing and Info equals RawInfo.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SkiaSharp.Views.Blazor;

public class SKCanvasView : ComponentBase
{
    [Parameter]
    public Action<SKPaintSurfaceEventArgs>? OnPaintSurface { get; set; }

    [Parameter]
    public bool IgnorePixelScaling { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object>? AdditionalAttributes { get; set; }

    /// <summary>Asks for a repaint.</summary>
    public void Invalidate()
    {
        InvokeAsync(StateHasChanged);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "img");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "src", Paint());
        builder.CloseElement();
    }

    private string Paint()
    {
        var width = Dimension("width", 300);
        var height = Dimension("height", 150);
        var info = new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul);
        using var surface = SKSurface.Create(info);
        OnPaintSurface?.Invoke(new SKPaintSurfaceEventArgs(surface, info, info));
        using var image = surface.Snapshot();
        using var png = image.Encode(SKEncodedImageFormat.Png, 100);
        return "data:image/png;base64," + Convert.ToBase64String(png.AsSpan());
    }

    private int Dimension(string name, int fallback)
    {
        if (AdditionalAttributes != null && AdditionalAttributes.TryGetValue(name, out var value)
            && double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out var size) && size >= 1)
            return (int)size;
        return fallback;
    }
}
