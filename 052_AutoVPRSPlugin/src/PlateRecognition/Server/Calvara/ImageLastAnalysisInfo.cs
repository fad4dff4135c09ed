/*
 * Stores captured frame data: a four-int pixel rectangle, and a frame record that keeps its own
 * copy of the pixel bytes plus one Rect per object in an optional motion map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

using Gardalor.Analysis;

namespace PlateRecognition.Server.Calvara
{
    /// <summary>
    /// Sequential layout keeps Left, Top, Right and Bottom in declared order when the class is
    /// marshalled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class PixelBounds
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public PixelBounds()
        {
            Left = 0;
            Top = 0;
            Right = 0;
            Bottom = 0;
        }

        public PixelBounds(int i, int j, int k, int t)
        {
            Left = i;
            Top = j;
            Right = k;
            Bottom = t;
        }
    }

    public class MotionFrame
    {
        public DateTime Timestamp;

        public int Index;

        public int Width;

        public int Height;

        public byte[] ImageData;

        public List<Rect> MotionRegions;

        public MotionFrame(DateTime i, int j, int k, int t, byte[] pixels, MotionMap MM)
        {
            // The copy means later writes to the caller's buffer don't change this frame; a null
            // pixels array throws here.
            byte[] t_pix = new byte[pixels.Length];
            Buffer.BlockCopy(pixels, 0, t_pix, 0, pixels.Length);
            
            Timestamp = i;
            Index = j;
            Width = k;
            Height = t;
            ImageData = t_pix;
            // Without a motion map, MotionRegions stays null rather than empty.
            if (MM != null)
            {
                this.MotionRegions = new List<Rect>(MM.motionObjects.Count);
                foreach (MotionObject motionObject in MM.motionObjects)
                {
                    this.MotionRegions.Add(motionObject.GetRelativeResponse());
                }
            }
        }
    }

}
