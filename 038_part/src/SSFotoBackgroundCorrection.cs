/*
 * Defines the contract for updating three background models per frame, two strategies that
 * implement it, and a helper that writes a debug image of detections. WithoutDelays chains the
 * models so that each one is fed the previous one's result, while AlternateUpdateStrategy feeds
 * the same input image to each model separately. Both report their results in the same fields.
 */
using System.Collections.Generic;
using Gardalor;
using Analysis.Bricks;
using System.Drawing;

internal abstract class UpdateStrategy
{
    /// <summary>
    /// Implementations update the three backgrounds and report, for each model, whether it is in
    /// the Ready state and what its latest result is.
    /// </summary>
    public abstract StrategyResult Evaluate(SafeImage currentImage, Background backgroundFixed, Background backgroundWithLoweringPercent, Background backgroundWithIncreasedPercent);
}

class WithoutDelays : UpdateStrategy
{
    public override StrategyResult Evaluate(SafeImage img, Background bk, Background bkl, Background bkh)
    {
        var data1 = new SafeBackgroundData(img);
        bk.Update(data1);

        var updateFixed = bk.GetState() == UpdateState.Ready;
        var res0 = (SafeBackgroundResult)bk.GetResult();
        var data2 = new SafeBackgroundData(res0.Background);
        bkl.Update(data2);

        var updateWithLowering = bkl.GetState() == UpdateState.Ready;
        var res1 = (SafeBackgroundResult)bkl.GetResult();
        var data3 = new SafeBackgroundData(res1.Background);
        bkh.Update(data3);
        var updatedWithHighPercentage = bkh.GetState() == UpdateState.Ready;
        var res2 = (SafeBackgroundResult)bkh.GetResult();
        return new StrategyResult
        {
            WithLowering = res0,
            WithIncreased = res1,
            Fixed = res2,
            IsUpdatedFixed = updateFixed,
            IsUpdatedWithLowering = updateWithLowering,
            IsUpdatedWithIncreased = updatedWithHighPercentage
        };
    }
}

class AlternateUpdateStrategy : UpdateStrategy
{
    public override StrategyResult Evaluate(SafeImage img, Background bk, Background bkl, Background bkh)
    {
        var fixedData = new SafeBackgroundData(img);
        bk.Update(fixedData);
        var updateFixed = bk.GetState() == UpdateState.Ready;
        var fixedResult = (SafeBackgroundResult)bk.GetResult();

        var loweringData = new SafeBackgroundData(img);
        bkl.Update(loweringData);
        var updateWithLowering = bkl.GetState() == UpdateState.Ready;
        var loweringResult = (SafeBackgroundResult)bkl.GetResult();

        var increasingData = new SafeBackgroundData(img);
        bkh.Update(increasingData);
        var updateWithIncreasing = bkh.GetState() == UpdateState.Ready;
        var increasingResult = (SafeBackgroundResult)bkh.GetResult();

        // Each model's result goes to the same output field as in WithoutDelays: the first to
        // WithLowering, the second to WithIncreased and the third to Fixed.
        return new StrategyResult
        {
            WithLowering = fixedResult,
            WithIncreased = loweringResult,
            Fixed = increasingResult,
            IsUpdatedFixed = updateFixed,
            IsUpdatedWithLowering = updateWithLowering,
            IsUpdatedWithIncreased = updateWithIncreasing
        };
    }
}

static class DetectionImageWriter
{
    public static void DrawDetections(ImageData input, int[] names, List<ObjectRegion> objectShapeList, int j, string folder)
    {
        var width = input.Width;
        var height = input.Height;
        var img = BitmapFactory.CreateBitmap(width, height, input.Data);
        // names is read row by row, so it needs at least width*height entries; each positive entry
        // paints its pixel red.
        for (var i = 0; i < height; i++)
        {
            for (var k = 0; k < width; k++)
            {
                var t = i * width + k;
                if (names[t] > 0)
                {
                    img.SetPixel(k, i, Color.Red);
                }
            }
        }

        var gr = Graphics.FromImage(img);

        foreach (var shape in objectShapeList)
        {
            // Shape coordinates are fractions of the frame: on a 320-pixel-wide image, a
            // Location.X of 0.25 puts the left edge at x 80.
            gr.DrawRectangle(new Pen(Color.BlueViolet), new Rectangle((int)(shape.Location.X * width), (int)(shape.Location.Y * height), (int)(shape.Size.Width * width), (int)(shape.Size.Height * height)));
        }
        // The frame number is zero-padded to five digits, so j 42 is saved as 00042fr.png in
        // folder.
        img.Save(System.IO.Path.Combine(folder, $"{j:D5}fr.png"));
    }
}
