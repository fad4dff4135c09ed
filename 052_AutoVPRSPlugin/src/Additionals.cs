/*
 * Holds captured frame data: an integer rectangle whose fields keep a sequential layout, and a
 * frame snapshot that copies its pixel bytes and gathers one rectangle per motion object from a
 * motion map.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Gardalor.Analysis;

/// <summary>
/// Sequential layout keeps X, Y, Width, Height in declared order for marshalling.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
public class RegionBounds
{
	public int X;
	public int Y;
	public int Width;
	public int Height;

	public RegionBounds()
	{
		this.X = 0;
		this.Y = 0; 
		this.Width = 0;
		this.Height = 0;
	}
	public RegionBounds(int x, int y, int width, int height)
	{
		this.X = x;
		this.Y = y;
		this.Width = width;
		this.Height = height;
	}
}

public class MotionFrame
{
	public DateTime Time;
	public int Width;
	public int Height;
	public int Format;
	public byte[] Pixels;
	public List<Rect> MotionRegions;

	public MotionFrame(DateTime t, int w, int h, int f, byte[] rg, MotionMap m)
	{
		// The copy means later writes to the caller's array leave this frame unchanged; a null rg
		// throws here.
		byte[] copy = new byte[rg.Length];
		Buffer.BlockCopy(rg, 0, copy, 0, rg.Length);

		Time = t;
		Width = w;
		Height = h;
		Format = f;
		Pixels = copy;

		// Without a map, MotionRegions stays null rather than empty.
		if (m != null)
		{
			MotionRegions = new List<Rect>(m.motionObjects.Count);
			foreach (MotionObject item in m.motionObjects)
			{
				MotionRegions.Add(item.GetRelativeResponse());
			}
		}
	}
}
