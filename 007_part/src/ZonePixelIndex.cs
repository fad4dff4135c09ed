using System.Collections.Generic;
using System.Drawing;
using ImageData = Gardalor.ImageData;

/// <summary>
/// Pixel numbering of a frame (row by row, y * width + x), to walk the pixels of a box of it.
/// </summary>
public class ZonePixelIndex
{
	private readonly int _width;
	private readonly int _height;

	public ZonePixelIndex(ImageData frame)
	{
		_width = frame.Width;
		_height = frame.Height;
	}

	/// <summary>
	/// Numbers of the frame's pixels inside the box, row by row; the part of the box outside the frame is left out.
	/// </summary>
	public List<int> FromRectToInterator(Rectangle rect)
	{
		var result = new List<int>();
		rect.Intersect(new Rectangle(0, 0, _width, _height));
		for (int y = rect.Top; y < rect.Bottom; y++)
			for (int x = rect.Left; x < rect.Right; x++)
				result.Add(y * _width + x);
		return result;
	}
}
