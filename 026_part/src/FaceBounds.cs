using System;
using System.Runtime.InteropServices;

/// <summary>
/// Структура, описывающая лицо, обнаруженное на изображении
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct FaceBounds
{
	/// <summary>
	/// Левая граница
	/// </summary>
	public readonly Int32 Left;

	/// <summary>
	/// Верхняя граница
	/// </summary>
	public readonly Int32 Top;

	/// <summary>
	/// Ширина
	/// </summary>
	public readonly Int32 Width;

	/// <summary>
	/// Высота
	/// </summary>
	public readonly Int32 Height;
}
