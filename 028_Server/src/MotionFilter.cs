using System;
using System.Drawing;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Services;

/// <summary>
/// What the motion filter keeps: moving objects whose height, as a share of the frame height, lies within
/// LowerBound..UpperBound; Quality is the quality of the filter's scaling of the frame.
/// </summary>
internal sealed class ScaleOptions
{
    public float LowerBound { get; set; }

    public float UpperBound { get; set; }

    public ScaleQuality Quality { get; set; }
}

/// <summary>
/// Turns a frame and its motion map into the mask of the moving objects worth searching.
/// </summary>
internal interface IMotionFilter
{
    void Configure(ScaleOptions options);

    /// <summary>
    /// The mask (1: kept motion) in cells of the motion map; filteredImage is the frame scaled to the map's size with
    /// everything but the kept motion blacked out.
    /// </summary>
    byte[,] Process(ImageData image, MotionMap motionMap, out ImageData filteredImage);
}

internal sealed class MotionFilter : IMotionFilter, IDisposable
{
    private ScaleOptions _options = new ScaleOptions { LowerBound = 0, UpperBound = 1, Quality = ScaleQuality.Low };

    public void Configure(ScaleOptions options)
    {
        _options = options;
    }

    public byte[,] Process(ImageData image, MotionMap motionMap, out ImageData filteredImage)
    {
        var mask = new byte[motionMap.Height, motionMap.Width];
        foreach (var motionObject in motionMap.motionObjects)
        {
            double height = (double)motionObject.ObjectHeight / motionMap.Height;
            if (height < _options.LowerBound || height > _options.UpperBound)
                continue;
            for (int i = 0; i < motionObject.motionX.Length; i++)
                mask[motionObject.motionY[i], motionObject.motionX[i]] = 1;
        }

        var quality = _options.Quality == ScaleQuality.Low ? IppScaleQuality.Nearest : IppScaleQuality.Linear;
        filteredImage = ImageResizeService.Create().DoResize(image, new Size(motionMap.Width, motionMap.Height), quality);
        int channels = filteredImage.BitsPerPixel / 8;
        for (int y = 0; y < motionMap.Height; y++)
            for (int x = 0; x < motionMap.Width; x++)
                if (mask[y, x] == 0)
                    for (int c = 0; c < channels; c++)
                        filteredImage.Data[y * filteredImage.Stride + x * channels + c] = 0;
        return mask;
    }

    public void Dispose()
    {
    }
}
