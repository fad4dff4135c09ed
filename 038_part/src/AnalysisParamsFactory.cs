/*
 * Translates one settings object into the parameter objects for each analysis stage: detection at
 * three speeds, motion analysis, approximation, shape matching, comparison, background filtering,
 * the alarm decision, and the periodic interval. Most methods start from the 0 to 1 sensitivity
 * weight that AbandonedObjectUtils provides, and use it as the blend factor for Interpolator.Lerp
 * between two fixed bounds. The methods keep no state, and each call builds new objects.
 */
using AbandonedObject.Common;
using Analysis.Bricks;
using System;

class AnalysisParamsFactory : DelayCalculator
{
    /// <summary>
    /// Allows up to 15 candidates and sets BlurSize to ten times the alarm seconds, e.g. 60 s gives
    /// 600, while ConstBlurSize is 60 / 30 = 2.
    /// </summary>
    public DetectionParams CreateFastParams(AbandonedObjectSettings settings)
    {
        var detectorSettings = new DetectionParams();
        var sceneSizeDetector = new ThresholdParams
        {
            YoloNoMoreThat = 15,
            SharedSettings = new SensitivityLevel
            {
                SuspicTreshold = AbandonedObjectUtils.GetSensitivityWeight(settings.Sensitivity),
                LowResYOLO = default(SensitivityOptions),
            },
        };

        detectorSettings.Yolo = sceneSizeDetector;
        detectorSettings.BlurSize = (float)(settings.AlarmTimeSec * 10);
        detectorSettings.ConstBlurSize = AbandonedObjectUtils.NormalizeAlarmTime((float)settings.AlarmTimeSec);
        
        return detectorSettings;
    }

    /// <summary>
    /// Same as the fast variant except that BlurSize scales by 2.66, so 60 s gives 159.6.
    /// </summary>
    public DetectionParams CreateStandardParams(AbandonedObjectSettings settings)
    {
        var detectorSettings = new DetectionParams();
        var sceneSizeDetector = new ThresholdParams
        {
            YoloNoMoreThat = 15,
            SharedSettings = new SensitivityLevel
            {
                SuspicTreshold = AbandonedObjectUtils.GetSensitivityWeight(settings.Sensitivity),
                LowResYOLO = default(SensitivityOptions),
            },
        };

        detectorSettings.Yolo = sceneSizeDetector;
        detectorSettings.BlurSize = (float)(settings.AlarmTimeSec * 2.66);
        detectorSettings.ConstBlurSize = AbandonedObjectUtils.NormalizeAlarmTime((float)settings.AlarmTimeSec);

        return detectorSettings;
    }

    /// <summary>
    /// The slow variant allows 25 candidates and scales BlurSize by 0.5, so 60 s gives 30.
    /// </summary>
    public DetectionParams CreateSlowParams(AbandonedObjectSettings settings)
    {
        var detectorSettings = new DetectionParams();
        var sceneSizeDetector = new ThresholdParams
        {
            YoloNoMoreThat = 25,
            SharedSettings = new SensitivityLevel
            {
                SuspicTreshold = AbandonedObjectUtils.GetSensitivityWeight(settings.Sensitivity),
                LowResYOLO = default(SensitivityOptions),
            },
        };

        detectorSettings.Yolo = sceneSizeDetector;
        detectorSettings.BlurSize = (float)(settings.AlarmTimeSec * 0.5);
        detectorSettings.ConstBlurSize = AbandonedObjectUtils.NormalizeAlarmTime((float)settings.AlarmTimeSec);

        return detectorSettings;
    }

    /// <summary>
    /// Object bounds are squares with side MinObjectSize and MaxObjectSize, and BlurScale and
    /// DiffThreshold move from their lower bound toward the upper one as the sensitivity weight
    /// grows.
    /// </summary>
    public MotionAnalysisParams CreateMotionAnalysisParams(AbandonedObjectSettings settings)
    {
        var sensity = AbandonedObjectUtils.GetSensitivityWeight(settings.Sensitivity);
        var yoloSetts = new ThresholdParams
        {
            SharedSettings = new SensitivityLevel
            {
                SuspicTreshold = sensity
            },
        };
        return new MotionAnalysisParams
        {
            YoloOptions = yoloSetts,
            ObjectSize = new ObjectSize
            {
                Width = (float)settings.MinObjectSize,
                Height = (float)settings.MinObjectSize
            },
            MaxObjectSize = new ObjectSize
            {
                Width = (float)settings.MaxObjectSize,
                Height = (float)settings.MaxObjectSize
            },
            TimeSec = settings.AlarmTimeSec,
            BlurScale = Interpolator.Lerp(0.155f, 0.3f, yoloSetts.SharedSettings.SuspicTreshold),
            DiffThreshold = Interpolator.Lerp(0.205f, 0.4f, yoloSetts.SharedSettings.SuspicTreshold),
            Mode = SODMotionAnalyseMode.MaximumBackgroundUpdate
        };
    }

    /// <summary>
    /// Carries only the sensitivity weight and a linear approximation mode.
    /// </summary>
    public ApproximationParams CreateApproximationParams(AbandonedObjectSettings settings)
    {
        return new ApproximationParams
        {
            SharedSettings = new SensitivityLevel
            {
                SuspicTreshold = AbandonedObjectUtils.GetSensitivityWeight(settings.Sensitivity),
                LowResYOLO = default(SensitivityOptions),
            },
            Mode = ApproximationMode.Linear
        };
    }

    /// <summary>
    /// The match threshold is blended between 0.255 and 0.5 by the sensitivity weight, and
    /// TM_CCORR_NORMED is used as the matching method.
    /// </summary>
    public SODSimpleSettings CreateShapeMatchingParams(AbandonedObjectSettings settings)
    {
        return new SODSimpleSettings
        {
            SharedSettings = new SensitivityLevel { SuspicTreshold = Interpolator.Lerp(0.255f, 0.5f, AbandonedObjectUtils.GetSensitivityWeight(settings.Sensitivity)) },
            Method = ShapeMatchingMethod.TmCcorrNormed
        };
    }

    /// <summary>
    /// The comparison is the cosine distance of averaged channel values, with no value taken from
    /// the settings.
    /// </summary>
    public ComparisonParams GetObjDataComparerOptions(AbandonedObjectSettings settings)
    {
        return new ComparisonParams
        {
            ComparisonMethod = ComparisonMethod.CosDistOfAvgChannelVals,
        };
    }

    /// <summary>
    /// Each field is rescaled from its base value, for example maxChannelCosDistance between 2 *
    /// 3.25 - 1 = 5.5 and 3.25, and minVarianceForRemoving between 0.825 and 0.55. Every line reads
    /// only its own field before overwriting it, so the lines can run in any order, but running one
    /// twice would compound the change.
    /// </summary>
    public BackgroundParams GetAbdObjSettings(AbandonedObjectSettings settings)
    {
        var settingsAbdObj = new BackgroundParams
        {
            maxChannelCosDistance = 3.25f,
            minVarColor = 0.00005f,
            minVarColorFacadeOrNoise = 0.0001f,
            minVarianceForRemoving = 0.55f,
            minVarSurroundingInsteadOfMaxForRemoving = 0.45f,
        };
        var sensity = AbandonedObjectUtils.GetSensitivityWeight(settings.Sensitivity);
        settingsAbdObj.maxChannelCosDistance = Interpolator.Lerp((2 * settingsAbdObj.maxChannelCosDistance) - 1, settingsAbdObj.maxChannelCosDistance, sensity);
        settingsAbdObj.minVarColor = Interpolator.Lerp(0.25f * settingsAbdObj.minVarColor, 0.5f * settingsAbdObj.minVarColor, sensity);
        settingsAbdObj.minVarColorFacadeOrNoise = Interpolator.Lerp(0.25f * settingsAbdObj.minVarColorFacadeOrNoise, 0.5f * settingsAbdObj.minVarColorFacadeOrNoise, sensity);
        settingsAbdObj.minVarianceForRemoving = Interpolator.Lerp(1.5f * settingsAbdObj.minVarianceForRemoving, settingsAbdObj.minVarianceForRemoving, sensity);
        settingsAbdObj.minVarSurroundingInsteadOfMaxForRemoving = Interpolator.Lerp(1.5f * settingsAbdObj.minVarSurroundingInsteadOfMaxForRemoving, settingsAbdObj.minVarSurroundingInsteadOfMaxForRemoving, sensity);
        return settingsAbdObj;
    }

    /// <summary>
    /// The alarm delay is a tenth of the configured seconds, so 60 s gives 6 s, while p moves from
    /// 0.94 toward 0.89 and q moves from 0.025005 toward 0.05 as sensitivity grows. The result is
    /// an AlarmSettings returned through the ObjectAnalyzer type.
    /// </summary>
    public ObjectAnalyzer CreateAlarmSettings(AbandonedObjectSettings settings)
    {
        var alarmTime = TimeSpan.FromSeconds(settings.AlarmTimeSec / 10d);
        var sensity = AbandonedObjectUtils.GetSensitivityWeight(settings.Sensitivity);
        var p = Interpolator.Lerp(0.94f, 0.89f, sensity);
        var q = Interpolator.Lerp(0.025005f, 0.05f, sensity);
        return new AlarmSettings(p, alarmTime, q);
    }

    /// <summary>
    /// HighPerf runs every 250 ms and LowPerf every 1000 ms, and any other mode throws.
    /// </summary>
    public TimeSpan GetSafeFunctionInterval(AbandonedObjectSettings settings)
    {
        switch (settings.PerfMode)
        {
            case PerfMode.HighPerf:
                return new TimeSpan(0, 0, 0, 0, 250);
            case PerfMode.LowPerf:
                return new TimeSpan(0, 0, 0, 0, 1000);
            default:
                throw new ArgumentException($"Неподдерживаемое значение {settings.PerfMode}");
        }
    }
}
