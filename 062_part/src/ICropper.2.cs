/*
 * Contract to crop an image to a polygon within a rectangle, returning the result as bytes.
 */
using System.Drawing;
public interface ICropper
{
	byte[] CropToPolygon(Gardalor.ImageData image, Rectangle bounds, Point[] polygon);
}
