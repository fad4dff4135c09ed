using System;
using GUISDK;

namespace AbandonedObject.Common
{
    /// <summary>State of a detected object: seen (warning) or left long enough (alert).</summary>
    public enum AbanState
    {
        Warning,
        Alert
    }

    /// <summary>How readily the detector takes a change of the scene for an object.</summary>
    public enum DetectionSensitivity
    {
        Lowest,
        Lowered,
        Normal,
        Improved,
        Best
    }

    /// <summary>Size of the picture that the detector works on (see AbandonedObjectUtils.GetQualitySize).</summary>
    public enum SceneQuality
    {
        Minimal,
        Normal,
        High,
        Best
    }

    /// <summary>How often the detector takes a frame: 4 a second, or 1.</summary>
    public enum PerfMode
    {
        HighPerf,
        LowPerf
    }

    /// <summary>
    /// Channel settings of the abandoned-object detector. Object sizes are the geometric mean of an
    /// object's sides as fractions of the picture.
    /// </summary>
    [Serializable]
    public class AbandonedObjectSettings
    {
        /// <summary>How long an object must stay before the alarm, in seconds.</summary>
        public double AlarmTimeSec { get; set; }

        public TimeSpan AlarmTime
        {
            get { return TimeSpan.FromSeconds(AlarmTimeSec); }
        }

        public DetectionSensitivity Sensitivity { get; set; }

        public double MinObjectSize { get; set; }

        public double MaxObjectSize { get; set; }

        public PerfMode PerfMode { get; set; }

        public SceneQuality SceneQuality { get; set; }

        /// <summary>Where objects count; null is the whole picture.</summary>
        public ZoneBase Zone { get; set; }

        /// <summary>
        /// A folder for the detector's debug pictures (each detection drawn over its frame); null
        /// or empty writes none.
        /// </summary>
        public string DebugImagesFolder { get; set; }

        public static AbandonedObjectSettings DefaultSettings()
        {
            return new AbandonedObjectSettings
            {
                AlarmTimeSec = 60,
                Sensitivity = DetectionSensitivity.Normal,
                MinObjectSize = 0.03,
                MaxObjectSize = 0.5,
                PerfMode = PerfMode.HighPerf,
                SceneQuality = SceneQuality.Normal
            };
        }
    }

    /// <summary>
    /// Gives the detector's pace: the time between two frames that it analyses.
    /// </summary>
    public class DelayCalculator
    {
        public TimeSpan CalculateDeltaTimeMs(AbandonedObjectSettings settings)
        {
            return TimeSpan.FromMilliseconds(settings.PerfMode == PerfMode.LowPerf ? 1000 : 250);
        }
    }

    /// <summary>State of a tracked object in the detector.</summary>
    public enum AbandonedObjectState
    {
        New,
        Warning,
        Alert
    }

    /// <summary>
    /// Where an object is (a rectangle in fractions of the picture), since when, on which camera.
    /// </summary>
    [Serializable]
    public class AbandonedObjectPositionData
    {
        public AbandonedObjectPositionData(System.Windows.Rect position, Guid id, Guid cameraId, DateTime appearanceTime)
        {
            Position = position;
            Id = id;
            CameraId = cameraId;
            AppearanceTime = appearanceTime;
        }

        public Guid Id { get; private set; }

        public Guid CameraId { get; private set; }

        public DateTime AppearanceTime { get; private set; }

        public System.Windows.Rect Position { get; set; }

        public AbandonedObjectState State { get; set; }
    }
}
