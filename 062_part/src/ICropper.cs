/*
 * Contract for cropping an image to a rectangle and a point array, producing bytes.
 */
using Gardalor;
using System.Drawing;

public interface ICropper
	{
		byte[] Crop(ImageData p0, Rectangle p1, Point[] p2);
	}
