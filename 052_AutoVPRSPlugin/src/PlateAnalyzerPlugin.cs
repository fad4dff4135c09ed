/*
 * Data holders passed between the host and the recognition code. NativeRect is a sequential-layout
 * rectangle for native calls. FrameData is a frame snapshot that owns its own copy of the pixels
 * and the relative rectangles of the frame's motion objects.
 */
using Gardalor.Analysis;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;

#region STRUCTs 
/// <summary>
/// Результат расчета - структура для передачи через границу управляемый/неуправляемый
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public class NativeRect
{
    /// <summary>
    /// По горизонталтали
    /// </summary>
    public int X;
    /// <summary>
    /// По вертикали
    /// </summary>
    public int Y;
    /// <summary>
    /// Ширина
    /// </summary>
    public int Width;
    /// <summary>
    /// Высота
    /// </summary>
    public int Height;

    public NativeRect()
    {
        this.X      = 0;
        this.Y      = 0;  
        this.Width  = 0;
        this.Height = 0;
    }

    public NativeRect(Int32 x, Int32 y, Int32 width, Int32 height)
    {
        this.X      = x;
        this.Y      = y;
        this.Width  = width;
        this.Height = height;
    }
}

public class FrameData
{
    public DateTime Timestamp;
    public int Width;
    public int Height;
    public int Stride;
    public byte[] Data;
    public List<Rect> MotionRegions;

    public FrameData(DateTime time, int width, int height, int stride, byte[] data, MotionMap motionObjects)
    {
        // The frame keeps its own copy of the pixels, so later writes to the caller's array do not
        // reach it. A null data array throws here.
        byte[] dataCopy = new byte[data.Length];
        Buffer.BlockCopy(data, 0, dataCopy, 0, data.Length);

        Timestamp = time;
        Width = width;
        Height = height;
        Stride = stride;
        Data = dataCopy;
        // With no motion map, MotionRegions stays null rather than empty, so readers must check
        // for null.
        if (motionObjects != null)
        {
            MotionRegions = new List<Rect>(motionObjects.motionObjects.Count);

            foreach (MotionObject mo in motionObjects.motionObjects)
            {
                MotionRegions.Add(mo.GetRelativeResponse());
            }
        }
        
    }
}
#endregion
