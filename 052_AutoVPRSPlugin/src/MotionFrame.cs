/*
 * Snapshots one frame: its size, stride, its own copy of the pixel bytes and one rectangle per
 * motion object.
 */
using Gardalor.Analysis;
using System;
using System.Windows;
using System.Collections.Generic;

public class MotionFrame
{
	public DateTime Timestamp;
	public int Width;
	public int Height;
	public int Stride;
	public byte[] ImageData;
	public List<Rect> MotionRegions;

	public MotionFrame(DateTime timestamp, int width, int height, int stride, byte[] imageData, MotionMap motionMap)
	{
		// Copied so that reusing the caller's buffer later leaves this frame unchanged.
		byte[] array = new byte[imageData.Length];
		Buffer.BlockCopy(imageData, 0, array, 0, imageData.Length);
		Timestamp = timestamp;
		Width = width;
		Height = height;
		Stride = stride;
		ImageData = array;
		// With no map, MotionRegions stays null rather than empty.
		if (motionMap != null)
		{
			MotionRegions = new List<Rect>(motionMap.motionObjects.Count);
			foreach (MotionObject item in motionMap.motionObjects)
			{
				MotionRegions.Add(item.GetRelativeResponse());
			}
		}
	}
}
