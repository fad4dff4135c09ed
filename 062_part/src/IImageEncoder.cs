/*
 * Contract that encodes an image region, given a point array, into bytes.
 */
using System.Drawing;
public interface IImageEncoder
{
	byte[] EncodeRegion(Gardalor.ImageData image, Rectangle region, Point[] points);
}
