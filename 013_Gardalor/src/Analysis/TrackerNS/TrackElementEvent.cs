using System;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Analysis.TrackerNS
{
    /// <summary>
    /// Event of one element of a tracked object's path; the archive's track search (FINDTRACKS) is
    /// tied to this type by its GUID.
    /// </summary>
    [Serializable]
    public class TrackElementEvent : RawEvent
    {
    }

    /// <summary>
    /// Track element event that also carries the index data of its motion object; the search that
    /// returns that data (FINDTRACKSWITHINDEXDATA) is tied to this type by its GUID.
    /// </summary>
    [Serializable]
    public class TrackElementExEvent : TrackElementEvent
    {
        public byte[] IndexData;
    }
}
