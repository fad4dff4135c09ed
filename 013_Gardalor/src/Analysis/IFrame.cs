/* Файл:        IFrame.cs
 * Описание:    Данный файл содержит интерфейсы и структуры детектора движения.
 */

using System.Runtime.InteropServices;



namespace Gardalor.Analysis
{
    public enum MotionMapSource
    {
        MotionDetector,
        ClassifierDetector
    }


    /// <summary>
    /// Представляет маску?/карту?/матрицу?  движения
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MDZoneInfo
    {
        /// <summary>
        /// With LayoutKind.Sequential the fields stay in declared order in memory, so reordering,
        /// adding or retyping a field changes the layout that the raw pointers and any native
        /// counterpart depend on.
        /// </summary>
        public unsafe byte* map;
        public int mapWidth;
        public int mapHeight;

        /// <summary>
        /// Максимально допустимое зашумление (1 - 100)
        /// </summary>
        public float noiseLevel;

        /// <summary>
        /// Мин ширина объекта
        /// </summary>
        public float minObjWidth;

        /// <summary>
        /// Мин высота объекта
        /// </summary>
        public float minObjHeight;
    }


    [StructLayout(LayoutKind.Sequential)]
    public struct MDObjectInfo
    {
        /// <summary>
        /// motionX and motionY share the single count held in motionLenght.
        /// </summary>
        public unsafe short* motionX;
        public unsafe short* motionY;
        public int motionLenght;

        /// <summary>
        /// Map sizes here are short, unlike the int sizes in MDZoneInfo, so a width or height above
        /// 32767 does not fit.
        /// </summary>
        public short mapWidth;
        public short mapHeight;

        public short minX;
        public short maxX;
        public short minY;
        public short maxY;
    }


    /// <summary>
    /// Each nonzero code is a distinct bit (1, 2, 4, 8), though the enum has no Flags attribute; a
    /// combined value of 6 would be 2 | 4.
    /// </summary>
    public enum MDErrorCode
    {
        SUCCESS = 0,
        RES_INDEX_OUT_OF_RANGE = 1,
        RES_DETECTOR_NOT_READY = 2,
        RES_INTERNAL_ERROR = 4,
        /// <summary>
        /// The detector no longer supports the call.
        /// </summary>
        MDE_FUNCTION_OBSOLETE = 8
    };


    [StructLayout(LayoutKind.Sequential)]
    public struct MDZoneDetectionInfo
    {
        public int motionObjectsCount;

        /// <summary>
        /// Массив в котором каждый элемент содержит 30 разрядов двоичного кода, 
        /// установленной битовой маски?/карты?/матрицы? движения.
        /// </summary>
        public unsafe short* motionBlocks;
        public unsafe byte* colormap;
    }


    [StructLayout(LayoutKind.Sequential)]
    public struct MDResultInfo
    {
        public int mdZonesCount;
        public int IsNeedFullDecode;
        public int IsPresentMV;
    }


    [StructLayout(LayoutKind.Sequential)]
    public struct DetectionInfo
    {
        public int width;
        public int height;
        public int bgr24stride;
        public int yCbCrLength;
        public long timeStamp;
        public unsafe byte* bgr24ForEachBlock;
        public unsafe byte* yCbCrForEachBlock;
        public unsafe byte* prevGrayFrameBytes;
        /// <summary>
        /// The switches in DetectionInfo are ints rather than bools, so each takes a fixed four
        /// bytes in the sequential layout.
        /// </summary>
        public int isFullDecode;
        public int isNeedFullDecode;
        public double fullAnalyzeFPS;
        public int isPresentMV;
        public int isShadowDetecting;
        public int IsDrawMovingRects;
        public int IsDebugWriting;
        public int isMpeg4Optimized;
        public int isH264PartlyOptimized;
        public int isIndependentFrame;
    }



    public delegate void GetObjectsDelegate(IMotionObjectDescription[] objects);

    public interface IMotionObjectDescription
    {
        /// <summary>
        /// Response is a WPF System.Windows.Rect, so its coordinates and sizes are doubles.
        /// </summary>
        System.Windows.Rect Response { get; }

        /// <summary>
        /// Clone gives a receiver of GetObjectsDelegate a description it can keep apart from the
        /// instance it was handed.
        /// </summary>
        IMotionObjectDescription Clone();
    }
}
