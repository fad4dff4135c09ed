/*
 * Defines the channel event types that visualisers receive through ProcessEvent. RawChannelEvent
 * stamps EventTime with the current UTC time and leaves the archive mode to each subclass's
 * SaveMode. Video events replace that time with the frame's timestamp and keep its FrameId. Among
 * the concrete events here, only the input signal level change reports SaveMode Both; every other
 * one reports None. Attributes on each class attach an identifying GUID, a localization key and
 * alarm or frequency hints.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding;

[Serializable]
public abstract class RawChannelEvent
{
    public DateTime EventTime;
    public string Comment;
    public bool IsLocal;
    public abstract EventArchiveSaveMode SaveMode { get; }

    /// <summary>
    /// Defaults to true for every event, and no subclass here changes it.
    /// </summary>
    public bool Save = true;

    /// <summary>
    /// The time is UTC, not local time. Because base constructors run first, subclasses that know a
    /// source time can overwrite it afterwards.
    /// </summary>
    public RawChannelEvent()
    {
        this.EventTime = DateTime.UtcNow;
    }
}

[Serializable]
public abstract class RawTargetedEvent: RawChannelEvent
{
    /// <summary>
    /// There is no parameterless constructor, so every derived targeted event must pass a client
    /// id.
    /// </summary>
    public int ClientId;
    public RawTargetedEvent(int clientId)
    {
        this.ClientId = clientId;
    }
}

[Serializable]
public abstract class RawChEv_VideoEvent : RawChannelEvent
{
    public FrameId frameId;
    /// <summary>
    /// Overwrites the UTC time set by the base constructor with the given event time.
    /// </summary>
    public RawChEv_VideoEvent(FrameId frameId, DateTime eventTime)
    {
        this.EventTime = eventTime;
        this.frameId = frameId;
    }

    /// <summary>
    /// The frame must be non-null, because its Id and TimeStamp are read before the body runs.
    /// </summary>
    public RawChEv_VideoEvent(RawVideoFrame frame)
        : this(frame.Id, frame.TimeStamp)
    {

    }
}

[Serializable]
[Guid("E37AC864-824F-4848-BC25-7DC87FB145C7")]
[EventGeneratesAlarmByDefault]
[EventLocalizedNameGUI("LormeNex.NoDataConnectionEvent")]
public class RawChEv_NoDataConnection : RawChannelEvent
{
    /// <summary>
    /// No constructor sets this list, so it stays null unless the creator assigns it.
    /// </summary>
    public List<ChannelStreamTypes> StreamTypes;

        public override EventArchiveSaveMode SaveMode
    {
        get { return EventArchiveSaveMode.None; }
    }
}

[Serializable]
[Guid("8EE14B08-FC12-4B0F-A11B-3C859D4F4848")]
[EventLocalizedNameGUI("LormeNex.EtsablishedDataConnectionEvent")]
public class RawChEv_EstablishedDataConnection : RawChannelEvent
{
    public ChannelStreamTypes StreamType;
    public override EventArchiveSaveMode SaveMode
    {
        get { return EventArchiveSaveMode.None; }
    }
}

/// <summary>
/// Inherits StreamTypes from RawChEv_NoDataConnection and keeps the same None save mode under its
/// own GUID.
/// </summary>
[Serializable]
[Guid("E4A3FB89-6F21-4577-8229-04F7A7090CE0")]
public class RawChEv_ArchiveEndOfData : RawChEv_NoDataConnection
{
    public override EventArchiveSaveMode SaveMode
    {
        get { return EventArchiveSaveMode.None; }
    }
}

[Serializable]
[Guid("00000000-0000-0000-0000-000000000033")]
[EventLocalizedNameGUI("LormeNex.MotionDetectionEvent")]
[EventGeneratesAlarmByDefault]
public class RawChEv_MDresults : RawChEv_VideoEvent
{
    public int Width;
    public int Height;
    public byte[] ColorMap;
    /// <summary>
    /// Rectangles are held as single-precision RectangleF. The constructors convert from WPF Rect,
    /// so double values such as 0.1 are rounded to the nearest float.
    /// </summary>
    private System.Drawing.RectangleF[] motionObjectsRects;
    private Guid[] motionObjectsIds;
    private string[] motionObjectsInfo;

    /// <summary>
    /// Builds a new WPF Rect array on each get by widening the stored floats back to double, so
    /// edits to the returned array do not reach the event. Returns null when no rectangles were
    /// given.
    /// </summary>
    public System.Windows.Rect[] MorionObjectsRects
    {
        get
        {
            System.Windows.Rect[] result = null;
            if (this.motionObjectsRects != null)
            {
                result = new System.Windows.Rect[this.motionObjectsRects.Length];
                for (int i = 0; i < this.motionObjectsRects.Length; i++)
                {
                    result[i] = new System.Windows.Rect(this.motionObjectsRects[i].Left,
                                                        this.motionObjectsRects[i].Top,
                                                        this.motionObjectsRects[i].Width,
                                                        this.motionObjectsRects[i].Height);
                }
            }
            return result;
        }
    }
    public System.Drawing.RectangleF[] MotionObjectsRectsF { get { return this.motionObjectsRects; } }
    public Guid[] MotionObjectsIds { get { return this.motionObjectsIds; } }
    public string[] MotionObjectsInfo { get { return this.motionObjectsInfo; } }

    /// <summary>
    /// Copies the rectangles into a new float array but keeps the ids, info and colour map arrays
    /// by reference. A null rectangle array leaves the rectangles null, while the other arrays are
    /// still stored as given.
    /// </summary>
    public RawChEv_MDresults(FrameId frameId, DateTime timeStamp, System.Windows.Rect[] motionObjectsRects,
        Guid[] motionObjectsIds, string[] motionObjectsInfo, int width, int height, byte[] colorMap)
        : base(frameId, timeStamp)
    {
        if (motionObjectsRects != null)
        {
            this.motionObjectsRects = new RectangleF[motionObjectsRects.Length];
            for (int i = 0; i < motionObjectsRects.Length; i++)
            {
                this.motionObjectsRects[i] = new RectangleF((float)motionObjectsRects[i].Left, 
                                                            (float)motionObjectsRects[i].Top, 
                                                            (float)motionObjectsRects[i].Width, 
                                                            (float)motionObjectsRects[i].Height);
            }
        }
        this.motionObjectsIds = motionObjectsIds;
        this.motionObjectsInfo = motionObjectsInfo;
        this.Width = width;
        this.Height = height;
        this.ColorMap = colorMap;
    }

    /// <summary>
    /// With rectangles, this allocates ids and info arrays of the same length, filled with
    /// Guid.Empty and null strings, and zeroes the size and colour map. With a null array, ids and
    /// info stay null.
    /// </summary>
    public RawChEv_MDresults(FrameId frameId, DateTime timeStamp, System.Windows.Rect[] motionObjectsRects)
        : base(frameId, timeStamp)
    {
        if (motionObjectsRects != null)
        {
            this.motionObjectsRects = new RectangleF[motionObjectsRects.Length];
            for (int i = 0; i < motionObjectsRects.Length; i++)
            {
                this.motionObjectsRects[i] = new RectangleF((float)motionObjectsRects[i].Left,
                                                            (float)motionObjectsRects[i].Top,
                                                            (float)motionObjectsRects[i].Width,
                                                            (float)motionObjectsRects[i].Height);
            }
        }
        if (motionObjectsRects != null)
        {
            this.motionObjectsIds = new Guid[motionObjectsRects.Length];
            this.motionObjectsInfo = new string[motionObjectsRects.Length];
            Width = 0;
            Height= 0;
            ColorMap = null;
        }
    }

    /// <summary>
    /// The frame must be non-null; its Id and TimeStamp are forwarded.
    /// </summary>
    public RawChEv_MDresults(RawVideoFrame frame, System.Windows.Rect[] motionObjectsRects)
        : this(frame.Id, frame.TimeStamp, motionObjectsRects)
    {

    }

    public override EventArchiveSaveMode SaveMode
    {
        get { return EventArchiveSaveMode.None; }
    }
}

[Serializable]
public class RawChEv_NoDetection : RawChEv_VideoEvent
{
    public RawChEv_NoDetection(FrameId frameId, DateTime timeStamp)
        : base(frameId, timeStamp)
    {
    }

    public RawChEv_NoDetection(RawVideoFrame frame)
        : this(frame.Id, frame.TimeStamp)
    {
    }

    public override EventArchiveSaveMode SaveMode
    {
        get { return EventArchiveSaveMode.None; }
    }
}

[Serializable]
public class RawChEv_StateRefresh : RawChannelEvent
{
    public override EventArchiveSaveMode SaveMode
    {
        get { return EventArchiveSaveMode.None; }
    }
}

[Serializable]
[Guid("B19168EA-F3BB-473D-96B8-E82D278B3E7E")]
[EventLocalizedNameGUI("LormeNex.CameraInputSignalChangedEvent")]
[EventGenerationFrequency(EventGenerationFrequencyMode.Middle)]
[EventDatabaseName("inputsignalchanged")]
public class RawChEv_InputSignalLevelChanged : RawChannelEvent
{
    [EventFieldSaveable(0, true)]
    [EventFieldLocalizedNameGUI("LormeNex.CameraPortId")]
    public int  portID;

    [EventFieldSaveable(1, true)]
    [EventFieldLocalizedNameGUI("LormeNex.CameraPortValue")]

    public bool portValue;

    /// <summary>
    /// Any nonzero value maps to true: for example, 5 gives true and 0 gives false.
    /// </summary>
    public RawChEv_InputSignalLevelChanged(int id, int value)
    {
        portID = id;
        portValue = value != 0;
    }

    public override EventArchiveSaveMode SaveMode
    {
        get { return EventArchiveSaveMode.Both; }
    }
}

[Serializable]
[Guid("D600549C-F5D4-43A8-9645-B24348483EA6")]
[EventGenerationFrequency(EventGenerationFrequencyMode.Middle)]
public class RawChEv_OutputSignalLevelChanged : RawChannelEvent
{
    public int portID;
    public bool portValue;

    /// <summary>
    /// Same nonzero-to-true rule as the input signal event, but this event reports SaveMode None.
    /// </summary>
    public RawChEv_OutputSignalLevelChanged(int id, int value)
    {
        portID = id;
        portValue = value != 0;
    }

    public override EventArchiveSaveMode SaveMode
    {
        get { return EventArchiveSaveMode.None; }
    }
}

[Serializable]
public class RawChEv_PtzPresetRefresh : RawChannelEvent
{
    public string[] presetsNames;
    /// <summary>
    /// Stores the caller's array itself, so later changes to it show through this event.
    /// </summary>
    public RawChEv_PtzPresetRefresh(string[] presetsNames)
    {
        this.presetsNames = presetsNames;
    }
    public override EventArchiveSaveMode SaveMode
    {
        get { return EventArchiveSaveMode.None; }
    }
}

[Serializable]
public class RawChEv_PtzCapabilities : RawChannelEvent
{
    public readonly PtzCapabilities Capabilities;

    public RawChEv_PtzCapabilities(PtzCapabilities caps)
    {
        Capabilities = caps;
    }

    public override EventArchiveSaveMode SaveMode
    {
        get { return EventArchiveSaveMode.None; }
    }
}

[Serializable]
public class RawChEv_PtzTourState : RawChannelEvent
{
    public Guid TourId;

    public RawChEv_PtzTourState(Guid tourId)
    {
        TourId = tourId;
    }

    public override EventArchiveSaveMode SaveMode
    {
        get { return EventArchiveSaveMode.None; }
    }
}
