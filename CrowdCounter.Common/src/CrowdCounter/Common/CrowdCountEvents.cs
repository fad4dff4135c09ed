using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using Gardalor.RealTimeFrameProviding;

namespace CrowdCounter.Common
{
    /// <summary>Counts of every zone as text ("zone:count;"), raised on each processed frame.</summary>
    [Serializable]
    [EventSource("65051ABD-6493-4078-A187-628A1E04FCEF")]
    [Guid("0E9B2C6A-3F64-4B8E-9B53-6A2F51C7D101")]
    public class CrowdCountEvent : RawEvent
    {
        public CrowdCountEvent(string comment)
        {
            Comment = comment;
        }
    }

    /// <summary>A zone holds more people than its alarm count.</summary>
    [Serializable]
    [EventSource("65051ABD-6493-4078-A187-628A1E04FCEF")]
    [Guid("0E9B2C6A-3F64-4B8E-9B53-6A2F51C7D102")]
    public class CrowdCountAlertEvent : RawEvent
    {
        public CrowdCountAlertEvent(string comment)
        {
            Comment = comment;
        }

        public string ZoneName { get; set; }

        public int ZoneCnt { get; set; }
    }

    /// <summary>A zone holds more people than its notice count.</summary>
    [Serializable]
    [EventSource("65051ABD-6493-4078-A187-628A1E04FCEF")]
    [Guid("0E9B2C6A-3F64-4B8E-9B53-6A2F51C7D103")]
    public class CrowdCountNoticeEvent : RawEvent
    {
        public CrowdCountNoticeEvent(string comment)
        {
            Comment = comment;
        }
    }

    /// <summary>No zone is above its notice count.</summary>
    [Serializable]
    [EventSource("65051ABD-6493-4078-A187-628A1E04FCEF")]
    [Guid("0E9B2C6A-3F64-4B8E-9B53-6A2F51C7D104")]
    public class CrowdCountCalmEvent : RawEvent
    {
        public CrowdCountCalmEvent(string comment)
        {
            Comment = comment;
        }
    }

    /// <summary>What the client's overlay draws: every zone with its count and limits.</summary>
    [Serializable]
    [EventSource("65051ABD-6493-4078-A187-628A1E04FCEF")]
    [Guid("0E9B2C6A-3F64-4B8E-9B53-6A2F51C7D105")]
    public class CrowdCountVisEvent : RawEvent
    {
        public CrowdCountVisEvent(string comment)
        {
            Comment = comment;
        }

        public List<CrowdCountZoneData> Data { get; } = new List<CrowdCountZoneData>();
    }

    [Serializable]
    public class CrowdCountZoneData
    {
        public string Name { get; set; }

        /// <summary>The zone in fractions of the frame.</summary>
        public Rect ZoneRect { get; set; }

        public int Cnt { get; set; }

        public int MedCnt { get; set; }

        public int MaxCnt { get; set; }
    }
}
