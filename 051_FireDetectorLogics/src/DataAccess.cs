using System.Windows;
using Gardalor;
using Gardalor.Analysis;
using Ltv.Gorizont.Sdk.PlugIns.Math.Metrics.Grayscale;
using Rectangle = System.Windows.Int32Rect;

/// <summary>
/// Предоставляет доступ к данным
/// </summary>
public interface IMotionAnalyzer
{
	bool IsInBounds( int mapWidth, int mapHeight );
	ChannelMap GetRegionValue( ImageBuffer point );
	/// <param name="mapPosition">Текущие координаты прямоугольника в двумерном массиве карты прямоугольников.</param>
	ChannelMap SetRegionValue( ImageBuffer currentPoint, ChannelMap mapPosition );
	/// <param name="mapPosition">Текущие координаты прямоугольника в двумерном массиве карты прямоугольников.</param>
	ChannelMap MergeRegionValue( ImageBuffer current, ChannelMap mapPosition );
	ChannelMap FromMotionMap( MotionMap mapOfMotion );
	/// <param name="curImagePosition">Текущие координаты изображения в массиве смещенных на 1 пиксель относительно друг друга изображений</param>
	/// <param name="curColorMapPosition">Текущие координаты карты цветов в массиве смещенных на 1 пиксель относительно друг друга изображений</param>
	ChannelMap ComputeColorMap( ImageData imageData, ChannelMap curImagePosition, ImageData prevImg, ChannelMap curColorMapPosition );
	/// <param name="curP">Текущие координаты карты флагов в массиве</param>
	/// <param name="curImageP">Текущие координаты изображения в массиве</param>
	/// <param name="newP">Новые координаты карты флагов в массиве</param>
	/// <param name="newImageP">Новые координаты изображения в массиве</param>
	ChannelMap ApplyRegion( ImageBuffer point, ChannelMap curP, ChannelMap newP, ChannelMap curImageP, ChannelMap newImageP, ChannelMap colorMap );
	Rectangle GetRect( ChannelMap position );
	bool IsActive( ChannelMap position );
}

/// <summary>
/// Sequential layout with Pack = 8 fixes the field order and alignment, so this struct can be
/// passed by value to native code. Reordering the fields would break that.
/// </summary>
[System.Runtime.InteropServices.StructLayout( System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 8 )]
public struct NativeBuffer
{
	/// <summary>
	/// This is a raw pointer, so the struct does not own the memory it points to. Length bounds the
	/// valid bytes.
	/// </summary>
	public unsafe byte* Data;
	public int Length;
}

public interface IRegionProcessor
{
	/// <param name="curColorMapPosition">Текущие координаты карты цветов в массиве смещенных на 1 пиксель относительно друг друга изображений</param>
	/// <param name="curImageP">Текущие координаты изображения в массиве</param>
	/// <param name="curP">Текущие координаты карты флагов</param>
	/// <param name="curColorMapP">Текущие координаты карты цвета</param>
	/// <param name="curProtoCompAreaP">Текущие координаты карты протяженных компонент в массиве карт протяженных компонент</param>
	ChannelMap ProcessRegion( ImageBuffer point, ChannelMap curColorMapPosition, ChannelMap curImageP, ChannelMap curColorMapP, ChannelMap curP, ChannelMap curProtoCompAreaP );
}

/// <summary>
/// The layout is pinned the same way as NativeBuffer. Width, Height and Stride must keep their
/// order.
/// </summary>
[System.Runtime.InteropServices.StructLayout( System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 8 )]
public struct ImageBuffer
{
	public unsafe byte* Data;
	public int Width;
	public int Height;
	/// <summary>
	/// Stride is the number of bytes from one row to the next. It can exceed Width, so address rows
	/// as Data + y * Stride.
	/// </summary>
	public int Stride;
}

public struct RangeBox
{
	public double MinX;
	public double MinY;
	public double MaxX;
	public double MaxY;
}
