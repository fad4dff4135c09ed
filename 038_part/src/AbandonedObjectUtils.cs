/*
 * Static helpers that turn user settings into numbers for the analysis pipeline and test candidate
 * rectangles for size, overlap, background activity and zone membership. The quality and
 * sensitivity mappings throw ArgumentException on values they do not list. IsBackgroundBusy and
 * IsObjBelongsToZone treat rectangles as fractions of the image, scale them to pixels, and walk
 * buffers row by row with index y * width + x. The methods share no state.
 */
using AbandonedObject.Common;
using Analysis.Bricks;
using GUISDK;
using System;

internal static class AbandonedObjectUtils
{
    /// <summary>
    /// Maps a quality level to a fixed frame size in pixels, so Best falls through to the exception
    /// together with unlisted values.
    /// </summary>
    public static System.Drawing.Size GetQualitySize(SceneQuality value)
    {
        switch (value)
        {
            case SceneQuality.Minimal:
                return new System.Drawing.Size(256, 180);
            case SceneQuality.Normal:
                return new System.Drawing.Size(320, 240);
            case SceneQuality.High:
                return new System.Drawing.Size(720, 400);

            case SceneQuality.Best:
            default:
                throw new ArgumentException($"Неподдерживаемое значение {value}");
        }
    }

    /// <summary>
    /// Uses the geometric mean of width and height as the object size, inclusive at both bounds;
    /// e.g. 0.04 x 0.09 gives sqrt(0.0036) = 0.06.
    /// </summary>
    public static bool IsSizeWithin(System.Windows.Rect rect1, double minObjectSize, double maxObjectSize)
    {
        var objSize = Math.Sqrt(rect1.Width * rect1.Height);

        return minObjectSize <= objSize && objSize <= maxObjectSize;
    }

    /// <summary>
    /// The returned weight runs from 0 to 1 as sensitivity rises, and the parameter factory passes
    /// it to Interpolator.Lerp as the blend factor.
    /// </summary>
    public static float GetSensitivityWeight(DetectionSensitivity sensity)
    {
        switch (sensity)
        {
            case DetectionSensitivity.Lowest:
                return 0;
            case DetectionSensitivity.Lowered:
                return 0.2f;
            case DetectionSensitivity.Normal:
                return 0.5f;
            case DetectionSensitivity.Improved:
                return 0.8f;
            case DetectionSensitivity.Best:
                return 1;

            default:
                throw new ArgumentException($"Неподдерживаемое значение {sensity}");
        }
    }

    /// <summary>
    /// The threshold grows with sensitivity, from 0.01 at Lowest to 0.5 at Best.
    /// </summary>
    public static float GetSensitivityThreshold(DetectionSensitivity sensity)
    {
        switch (sensity)
        {
            case DetectionSensitivity.Lowest: return 0.01f;
            case DetectionSensitivity.Lowered: return 0.02f;
            case DetectionSensitivity.Normal: return 0.05f;
            case DetectionSensitivity.Improved: return 0.1f;
            case DetectionSensitivity.Best: return 0.5f;
            default:
                throw new ArgumentException($"Неподдерживаемое значение {sensity}");
        }
    }

    /// <summary>
    /// Intersection over union; for two 10x10 rectangles offset by 2 horizontally, the intersection
    /// is 80 and the union is 120, so the ratio is 0.667 and the result is true.
    /// </summary>
    public static bool IsOverlapping(System.Windows.Rect rect1, System.Windows.Rect rect2)
    {
        var rect1Copy = rect1;
        var rect2Copy = rect2;
        var rectIntersect = System.Windows.Rect.Intersect(rect1Copy, rect2Copy);
        var area = rectIntersect.Width * rectIntersect.Height;
        var totalArea = rect1Copy.Width * rect1Copy.Height + rect2Copy.Height * rect2Copy.Width - area;

        return (area / totalArea) > 0.6;
    }

    /// <summary>
    /// Times of 30 s or less map to 0, and longer times are counted in 30-second units, e.g. 90 s
    /// gives 3.
    /// </summary>
    public static float NormalizeAlarmTime(float alarmTimeSec)
    {
        var timeDivider = 30;
        return alarmTimeSec > timeDivider ? alarmTimeSec /timeDivider  : 0;
    }

    /// <summary>
    /// Sums the background result over the object's pixel box and compares the mean, as a fraction
    /// of 255, against 1%; for a 10x10 box a sum of 300 gives 300 / 25500 = 0.0118, which returns
    /// true.
    /// </summary>
    public static bool IsBackgroundBusy(SafeBackgroundResult safeResult, TrackedAbandonedObject dataFrame)
    {
        var resLvlNorm = 0;
        var objRect = dataFrame.Position;
        var bgArr = safeResult.Background;
        var bgWidth = bgArr.Width;

        var riHeight = bgArr.Height;
        // Converts the fractional rectangle to pixels, and the integer X and Y then give the
        // buffer offset of its top-left corner.
        objRect.Scale(bgWidth, riHeight);
        var initMillScene =
            (int)objRect.Y * bgWidth + (int)objRect.X;
        for (var i1 = 0; i1 < objRect.Height; i1++)
        {
            var startIdx = initMillScene + i1 * bgWidth;
            for (var i2 = 0; i2 < objRect.Width; i2++)
            {
                resLvlNorm += safeResult[startIdx + i2];
            }
        }
        return resLvlNorm / (255f * objRect.Width * objRect.Height) > 0.01;
    }

    /// <summary>
    /// With no zone every object counts as inside; otherwise the result is true only when every
    /// object-mask pixel in the box is also set in the zone map, which includes the case where the
    /// box holds no mask pixels (0 == 0).
    /// </summary>
    public static bool IsObjBelongsToZone(System.Windows.Rect objRect, int imageWidth, int imageHeight, SafeMask sObjMap, ZoneBase zone)
    {
        if (zone == null)
            return true;

        var belongsToZone = false;
        int zonePixels = 0;
        // Builds the zone's pixel map at the image size, which must happen before pixelMap is read
        // as [y, x] below.
        zone.InitPixelMap(imageWidth, imageHeight);
        var rect = objRect;
        var rectRes = new System.Windows.Int32Rect(
            (int)Math.Round(rect.X * imageWidth),
            (int)Math.Round(rect.Y * imageHeight),
            (int)Math.Round(rect.Width * imageWidth),
            (int)Math.Round(rect.Height * imageHeight));
        int objPixels = 0;
        for (int x = rectRes.X; x < rectRes.X + rectRes.Width; x++)
        {
            for (var y = rectRes.Y; y < rectRes.Y + rectRes.Height; y++)
            {
                if (sObjMap[y * imageWidth + x] > 0)
                {
                    objPixels++;
                    if (zone.pixelMap[y, x] > 0)
                        zonePixels++;
                }
            }
        }

        if (zonePixels == objPixels)
            belongsToZone = true;
        return belongsToZone;
    }

    /// <summary>
    /// Multiplies each side by twice the stretch and truncates, e.g. 320x240 with a stretch of 0.75
    /// gives 480x360.
    /// </summary>
    public static System.Drawing.Size GetSceneSize(System.Drawing.Size initSize, double zoneStretch)
    {
        var width = (int)(initSize.Width * zoneStretch * 2);
        var height = (int)(initSize.Height * zoneStretch * 2);
        return new System.Drawing.Size(width, height);
    }
}
