/*
 * Holds four integer edges in declared order; sequential layout fixes that order in memory for
 * interop.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public class IntQuad
{
	public int Left;
	public int Top;
	public int Right;
	public int Bottom;

	public IntQuad()
	{
		Left = 0;
		Top = 0;
		Right = 0;
		Bottom = 0;
	}

	public IntQuad(int left, int top, int right, int bottom)
	{
		Left = left;
		Top = top;
		Right = right;
		Bottom = bottom;
	}
}
