using System.IO;
using System.Reflection;

/// <summary>
/// Общие константы работы с нейросетью
/// </summary>
internal static class DetectionSettings
{
    internal const string SettingsTag = "ZY";

    public const double WidthRatio = 0.2;

    public const double HeightRatio = 0.4;

    public const int CanvasWidth = 220;

    public const int ThumbnailHeight = 95;

    public const float ZoomFactor = 1.25f;

    public const int LabelMargin = 13;

    public const int LabelStep = 9;

    internal const string ModelDirTag = "sS";

    /// <summary>
    /// 1 byte per channel times 8 bits times 3 channels gives 24, the depth passed to ImageData in
    /// ImageCropper.
    /// </summary>
    public const int BitsPerPixel = 1 * 8 * 3;

    /// <summary>
    /// Ключ для запуска режима отладки
    /// </summary>
    public const string DebugFlagFileName = "HHDEBUG";

    /// <summary>
    /// Путь для созданния отладочной информации
    /// </summary>
    public const string DebugOutputRoot = @"c:\temp\HH";

    /// <summary>
    /// This is computed once when the class is first used and points at the folder of the running
    /// assembly, not at the working directory.
    /// </summary>
    public static string AppDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);


    public static class TrackingSettings
    {
        public const float MatchScaleHigh = 1.2f;

        public const float MatchScaleLow = 0.3f;

        public const float ConfidenceCutoff = 0.8f;

        public const float MinOverlap = 0.2f;

        public const float MaxOverlap = 0.2f;

        public const double NegativeMarginBias = -0.25;

        /// <summary>
        /// Depends on AppDirectory being set first; it is declared in the outer class, so that
        /// class's initialization runs beforehand.
        /// </summary>
        public static readonly string CacheDirectory = Path.Combine(DetectionSettings.AppDirectory, "cc");

        /// <summary>
        /// Not used by DetectivalneNixer, which uses its own literal of 3.
        /// </summary>
        public const int MaxMissedFrames = 4;

        public const double GrowthFactor = 1.1;
    }

    /// <summary>
    /// Константы для устранения дрожания дефекта.
    /// </summary>
    public static class JitterSettings
    {
        public const int MinHitCount = 3;

        public const int MaxMissCount = 3;

        /// <summary>
        /// Equals 0.5; the 1.0 keeps the division in floating point, since 1 / 2 would be integer
        /// 0.
        /// </summary>
        public const double DistanceScale = 1.0 / 2;
    }

    public static class TensorNames
    {
        /// <summary>
        /// Максимум интенсивности изображения, для нормирования
        /// </summary>
        public const float PixelMaxValue = 255.0f;

        /// <summary>
        /// Имя переменной на входе модели tf
        /// </summary>
        public const string InputNodeName = "node_input";

        /// <summary>
        /// A compile-time concatenation giving "inpnode_input".
        /// </summary>
        public const string PrefixedInputNodeName = "inp" + InputNodeName;

        /// <summary>
        /// Имя входа модели, куда подаётся входное изображение
        /// </summary>
        public const string KerasInputName = "input_3";

        public const string OutputNodeName = "output_node0";

        /// <summary>
        /// Оболочка для модели, которая производит преобразование входного изображения rgb -> net
        /// </summary>
        public const string PreNetImageName = "ImgBeforeNet";

        /// <summary>
        /// Имя выходного узла сети
        /// </summary>
        public const string StageName = "stage0_1";
    }
}
