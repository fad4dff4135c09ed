/*
 * Contract for cropping an image to a rectangle into bytes, given a background texture polygon.
 */
using Gardalor;
using System.Drawing;

public interface IImageCropper
{
    byte[] CropImage(ImageData image, Rectangle rectangle, Point[] bkgTexturePoly);
}
