using System.Windows;

namespace Analysis.Bricks
{
    /// <summary>
    /// Modes of contour approximation.
    /// </summary>
    public enum ApproximationMode
    {
        /// <summary>
        /// Member order sets the underlying values, starting at zero, so reordering or inserting
        /// changes what native code receives.
        /// </summary>
        CODE,
        APPROX_NONE,
        APPROX_SIMPLE,
        APPROX_TC89_L1,
        APPROX_TC89_KCOS,
        RUNS,
        Linear
    }

    /// <summary>
    /// Methods of histogram comparison.
    /// </summary>
    public enum ComparisonMethod
    {
        /// <summary>
        /// Values run from zero in declaration order; keep the order fixed if these values are
        /// passed to native code.
        /// </summary>
        Correll,
        ChiSqr,
        Intersect,
        Bhattacharyya,
        CosDistOfAvgChannelVals
    }

    /// <summary>
    /// Criteria of contour selection.
    /// </summary>
    public enum ContourSelect
    {
        /// <summary>
        /// Values run from zero in declaration order, so appending is the only change that keeps
        /// existing values.
        /// </summary>
        MaxArea,
        MaxLinearSize,
        MaxLength
    }

    /// <summary>
    /// Possible states of the processed pixels.
    /// </summary>
    public enum ObjectState
    {
        /// <summary>
        /// As a background.
        /// </summary>
        Background = 1 << 0,

        /// <summary>
        /// As a foreground.
        /// </summary>
        Foreground = 1 << 1,

        /// <summary>
        /// As an immovable foreground.
        /// </summary>
        Static     = 1 << 2,

        /// <summary>
        /// As a movable foreground.
        /// </summary>
        Moving     = 1 << 3
    }

    /// <summary>
    /// Modes of motion analysis for static objects.
    /// </summary>
    public enum SODMotionAnalyseMode
    {
        /// <summary>
        /// Zero means no motion analysis, which is also the value of a default-initialised field.
        /// </summary>
        NoAnalyse,
        Always,
        ByDetectionTime,
        MaximumBackgroundUpdate
    }

    /// <summary>
    /// Methods of shape matching.
    /// </summary>
    public enum ShapeMatchingMethod
    {
        /// <summary>
        /// Numbering starts at one explicitly, so a zero value matches none of the methods.
        /// </summary>
        ContoursMatchI1 = 1,
        ContoursMatchI2 = 2,
        ContoursMatchI3 = 3,
        TmCcorrNormed = 4
    }

    /// <summary>
    /// Possible stages of updating.
    /// </summary>
    public enum UpdateState
    {
        /// <summary>
        /// Preparing data.
        /// </summary>
        Preparing,

        /// <summary>
        /// Updating.
        /// </summary>
        Updating,

        /// <summary>
        /// Updating completed.
        /// </summary>
        Ready
    }
}
