/*
 * Holds the state of one served RTSP stream. RtspSource compares this state against incoming
 * requests and updates it through SkippedFrameCount and IsStalled.
 */
using System;
using System.Collections.Generic;

class RtspStreamState : MediaSource
{
    private readonly List<TrackDescriptor> _tracks = new List<TrackDescriptor>();

    /// <summary>
    /// Defaults are the main stream, a divider of 1 and video enabled.
    /// </summary>
    public RtspStreamState()
    {
        StreamType = Gardalor.StreamTypes.Main;
        FrameTimeDivider = 1;
        IsVideoEnabled = true;
    }

    /// <summary>
    /// Returns the internal list itself, so callers add and remove tracks directly.
    /// </summary>
    public ICollection<TrackDescriptor> Tracks { get { return _tracks; } }
    public Guid ChannelId { get; set; }
    public bool IsArchive { get; set; }

    /// <summary>
    /// Original frames time div
    /// </summary>
    public double FrameTimeDivider { get; set; }

    public int SkippedFrameCount { get; set; }
    public bool IsStalled { get; set; }
    public bool IsSoundOn { get; set; }
    public bool IsVideoEnabled { get; set; }
    public Gardalor.StreamTypes StreamType { get; set; }

    public DateTime? FirstFrameTime { get; set; }
    public DateTime? LastFrameTime { get; set; }
    public DateTime? ArchiveStartTime { get; set; }
}
