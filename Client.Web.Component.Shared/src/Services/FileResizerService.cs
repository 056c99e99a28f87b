/*
 * Shrinks JPEG and PNG images to a fixed fraction of their size with SkiaSharp and swaps the
 * file's stream factory for one that yields the scaled image as JPEG. Files that are not
 * resizable, kept at actual size, lack a stream factory or fail while decoding come back
 * unchanged. Any exception in that work goes to the exception logger.
 */
using Client.Web.Component.Shared.Misc;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using ElbeRix.Framework.Util;
using SkiaSharp;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Client.Web.Component.Shared.Services;

internal class FileResizerService : IFileResizer
{
    private static readonly string[] SupportedImageTypes = [".jpg", ".jpeg", ".png"];
    private readonly IExceptionCaughtLogger _exceptionCaughtLogger;

    public FileResizerService(IExceptionCaughtLogger exceptionCaughtLogger)
    {
        _exceptionCaughtLogger = exceptionCaughtLogger;
    }

    /// <summary>
    /// The comparison is exact and case-sensitive, so ".JPG" or "jpg" is not resizable.
    /// </summary>
    public bool IsResizable(FileInputData file) => SupportedImageTypes.Any(x => file.FileExtension.Equals(x));

    public async Task<FileInputData> ResizeFile(FileInputData file, FileSizeMode sizeMode)
    {
        // Actual size, a non-image file or a missing stream factory returns the input unchanged.
        if (sizeMode == FileSizeMode.ActualSize || !IsResizable(file))
        {
            return file;
        }

        try
        {
            if (!file.FileDirectStream.TryGetValue(out var streamFactory))
            {
                return file;
            }

            // The whole source is buffered in memory and its stream is closed before decoding, so
            // the factory's stream is not held open while the image is processed.
            var stream = await streamFactory();
            await using var memoryStream = new System.IO.MemoryStream();
            await stream.CopyToAsync(memoryStream);
            memoryStream.Position = 0;
            stream.Close();

            using var bitmap = SKImage.FromEncodedData(memoryStream);
            var (width, height) = GetResizingSize(bitmap.Width, bitmap.Height, sizeMode);
            using var surface = SKSurface.Create(new SKImageInfo(width, height, bitmap.ColorType));
            using var paint = new SKPaint();
            // The sampling choice depends on whether the target is at least as wide as the source.
            SKSamplingOptions samplingOptions = SKScalingHelper.GetSamplingOptions(width >= bitmap.Width);
            surface.Canvas.DrawImage(bitmap, new SKRect(0, 0, width, height), samplingOptions, paint);
            surface.Canvas.Flush();
            var output = surface.Snapshot();
            // The same file object is changed and returned. Each call of the new factory encodes
            // the snapshot again as JPEG at quality 100, even when the source was PNG.
            file.FileDirectStream = MaybeExtensions.ToSome<Func<Task<System.IO.Stream>>>(() => Task.FromResult(output.Encode(SKEncodedImageFormat.Jpeg, 100).AsStream()));
        }
        catch (Exception ex)
        {
            _exceptionCaughtLogger.Caught(ex);
        }
        return file;
    }

    private static (int, int) GetResizingSize(int width, int height, FileSizeMode sizeMode)
    {
        // ActualSize is filtered out earlier, so only Medium, Small and Large are expected here.
        // Any other value throws, and the catch in ResizeFile logs it and returns the file
        // unchanged.
        var factor = sizeMode switch
        {
            FileSizeMode.Medium => 0.5,
            FileSizeMode.Small => 0.25,
            FileSizeMode.Large => 0.75,
            _ => throw new ArgumentException("Invalid size mode")
        };
        // Example: 1000x750 at Small gives 250x187.5, truncated to 250x187.
        var newWidth = width * factor;
        var newHeight = height * factor;
        return (((int)newWidth, (int)newHeight));
    }
}
