/*
 * Flags camera movement by measuring how much of the background gray image has changed compared
 * with a background stored on an earlier call. The history of up to ten backgrounds only grows
 * when the ratio from ComputeBackgroundRatio exceeds 0.5. Otherwise the image is compared with
 * itself and the score is 0. The score is the share of pixels differing by more than 20, and
 * IsTampered reports CameraMoving when it exceeds 0.8.
 */
using System;
using System.Collections.Generic;
using Gardalor.Analysis;

internal class FrameHistoryDetector : TamperDetectorBase
{
    private const byte PixelDifferenceThreshold = 20;
    private const float ScoreThreshold = 0.8f;
    private const int HistoryLength = 10;
    private const float BackgroundRatioLimit = 0.5f;
    private readonly List<byte[]> историяФонов;

    public FrameHistoryDetector()
    {
        this.историяФонов = new List<byte[]>();
    }

    protected override TamperDetectorBase.DetectionResultBase ComputeAnalysis(byte[] ЭлементImage, BackgroundImage фонImage)
    {
        byte[] image = GetBackgroundGray(фонImage);
        float backgroundRatio = ComputeBackgroundRatio(GetBackgroundMask(фонImage));
        byte[] oldestBackground = ((backgroundRatio > 0.5f) ? Помощник(image) : image);
        float score = ДоляИзменений(image, oldestBackground, PixelCount);
        return new FrameHistoryDetector.FrameDifferenceResult
        {
            Score = score,
            BackgroundRatio = backgroundRatio
        };
    }
    protected override bool IsTampered(TamperDetectorBase.DetectionResultBase результат)
    {
        FrameHistoryDetector.FrameDifferenceResult текущий = (FrameHistoryDetector.FrameDifferenceResult)результат;
        if (текущий == null)
            return false;
        return текущий.Score > 0.8f;
    }

    protected override Tampering.Common.TamperingType ToTamperingType(bool b)
    {
        if (!b)
            return Tampering.Common.TamperingType.None;
        return Tampering.Common.TamperingType.CameraMoving;
    }

    private float ДоляИзменений(byte[] background, byte[] oldestBackground, int count)
    {
        int changedCount = 0;
        for (int i = 0; i < count; i++)
        {
            if (Math.Abs(background[i] - oldestBackground[i]) > 20)
            {
                changedCount++;
            }
        }
        // A zero count gives 0 / 0, which is NaN in float, and NaN is never greater than 0.8.
        return (float)changedCount / (float)count;
    }

    /// <summary>
    /// Once ten entries are stored, the oldest is dropped before the new one is added. Example:
    /// after calls adding f1 to f10, the eleventh call drops f1, adds f11 and returns f2, the
    /// background from nine calls back. On the very first call it returns the array just added.
    /// </summary>
    private byte[] Помощник(byte[] фон)
    {
        int count = this.историяФонов.Count;
        if (count == 10 && count > 0)
        {
            this.историяФонов.RemoveAt(0);
        }
        this.историяФонов.Add(фон);
        return this.историяФонов[0];
    }

    protected bool IsAboveScoreThreshold(TamperDetectorBase.DetectionResultBase результат)
    {
        bool result = false;
        // Unlike IsTampered, which casts directly, this uses as, so a result of another type gives
        // false instead of an exception.
        FrameHistoryDetector.FrameDifferenceResult текущий = результат as FrameHistoryDetector.FrameDifferenceResult;
        if (текущий != null)
        {
            result = текущий.Score > 0.8f;
        }
        return result;
    }
    public class FrameDifferenceResult : TamperDetectorBase.DetectionResultBase
    {
        public float Score;
        public float BackgroundRatio;
    }
}
