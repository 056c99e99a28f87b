/*
 * Chooses SkiaSharp sampling for resizing: Mitchell cubic resampling when enlarging, and linear
 * filtering with linear mipmap blending when shrinking; both option sets are built once and
 * shared.
 */
using SkiaSharp;

namespace Client.Web.Component.Shared.Misc;

public static class SKScalingHelper
{
    private static readonly SKSamplingOptions UpscaleSampling = new SKSamplingOptions(SKCubicResampler.Mitchell);
    private static readonly SKSamplingOptions DownscaleSampling  = new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear);

    public static SKSamplingOptions GetSamplingOptions(bool isUpscaling) => isUpscaling ? UpscaleSampling : DownscaleSampling;
}
