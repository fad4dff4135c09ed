/*
 * Captures one timestamped frame: the constructor copies the pixel bytes and stores the dimensions
 * and step, then records one rectangle per motion object when a motion map is given.
 */
using System;
using System.Windows;
using Gardalor.Analysis;
using System.Collections.Generic;

public class MotionSnapshot
{
    public DateTime Timestamp;
    public int Width;
    public int Height;
    public int Step;
    public byte[] FrameData;
    public List<Rect> MotionRegions;
    public MotionSnapshot(DateTime i, int j, int k, int t, byte[] frameData, MotionMap motionMap)
    {
        // The copy keeps later changes to the caller's buffer out of the snapshot.
        byte[] frameCopy = new byte[frameData.Length];
        Buffer.BlockCopy(frameData, 0, frameCopy, 0, frameData.Length);
        this.Timestamp = i;
        this.Width = j;
        this.Height = k;
        this.Step = t;
        this.FrameData = frameCopy;
        // With a null map, MotionRegions stays null rather than empty.
        if (motionMap != null)
        {
            this.MotionRegions = new List<Rect>(motionMap.motionObjects.Count);
            foreach (var item in motionMap.motionObjects)
            {
                this.MotionRegions.Add(item.GetRelativeResponse());
            }
        }
    }
}
