using System;
using System.Runtime.InteropServices;
using Gardalor.RealTimeFrameProviding;

namespace HeatMaps.Logic
{
    /// <summary>
    /// The heat-map analyst's dump of hit counts (HeatMapAccumulator.ExportActivity), kept in the archive of events;
    /// the report's HeatMapCalculator reads it back. The period (the byte value of motion on every frame) goes in
    /// Comment.
    /// </summary>
    [Serializable]
    [Guid("9C3D6B2E-0F41-4E57-8A2B-5D7F1C64A0E3")]
    public class HeatMapDbDumpEvent : RawEvent
    {
        public HeatMapDbDumpEvent(MotionActivity<byte> activity)
        {
            SerializedAggregator = activity.Field;
            Width = activity.Width;
            Height = activity.Height;
            Comment = activity.Period.ToString();
        }

        public byte[] SerializedAggregator { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
