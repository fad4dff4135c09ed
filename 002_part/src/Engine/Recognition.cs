using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Analysis;

public enum TrackerType
{
    Tracker,
    PeopleCounter
}

public class GroupDescriptionEx
{
    public GroupDescriptionEx(GroupDescription group)
    {
        Group = group;
    }

    public GroupDescription Group { get; private set; }
}

/// <summary>
/// Blobs found on one frame; Time is the frame time in Windows file-time units.
/// </summary>
public class RecogResult
{
    public RecogResult(long time, List<GroupDescriptionEx> groups)
    {
        Time = time;
        Groups = groups;
    }

    public long Time { get; private set; }
    public List<GroupDescriptionEx> Groups { get; private set; }
}

public delegate void RecognizerResultHandler(RecogResult res);

public delegate void ObjectCountHandler(int channel, int objectCount);

/// <summary>
/// Runs the native engine on a frame and reports the blobs it follows.
/// </summary>
public class Recognizer
{
    private readonly IntPtr _detector;
    private readonly TrackerType _trackerType;
    private ChannelSettings _settings;

    public event RecognizerResultHandler RecognitionComplete;

    public Recognizer(ChannelSettings settings, IntPtr detector, TrackerType trackerType)
    {
        _settings = settings;
        _detector = detector;
        _trackerType = trackerType;
    }

    public TrackerType TrackerType
    {
        get { return _trackerType; }
    }

    public void SetSettings(ChannelSettings settings)
    {
        _settings = settings;
    }

    /// <summary>
    /// The engine reads the frame from the detection info; image may be null.
    /// </summary>
    public void ProcessImage(ImageData image, ref DetectionInfo detectionInfo)
    {
        IntPtr detector = _detector;
        if (NativeTrackerApi.Detect(ref detector, ref detectionInfo) != MDErrorCode.SUCCESS)
        {
            RecognitionComplete?.Invoke(null);
            return;
        }
        var groups = new List<GroupDescriptionEx>();
        int count = NativeTrackerApi.GetGroupCount(ref detector);
        for (int i = 0; i < count; i++)
        {
            GroupDescription group;
            if (NativeTrackerApi.GetGroup(ref detector, i, out group) == MDErrorCode.SUCCESS)
                groups.Add(new GroupDescriptionEx(group));
        }
        RecognitionComplete?.Invoke(new RecogResult(detectionInfo.timeStamp, groups));
    }
}

/// <summary>
/// Follows the blobs of a channel: how many are on the frame, and which motion object each blob
/// stood on when its frame was done.
/// </summary>
public class ChannelTracker
{
    public delegate void CountChangedHandler(int channelId, int count);

    private readonly Guid _channelId;
    private readonly object _additionalOptions;
    private readonly Dictionary<long, Guid> _blobMotionObjects = new Dictionary<long, Guid>();
    private ChannelSettings _settings;
    private int _count;

    public event Gardalor.Action_.GenerateEventDelegate GenerateEvent;
    /// <summary>
    /// The first argument is the index of the counter: this tracker keeps one, all the blobs of
    /// the channel (index 0).
    /// </summary>
    public event CountChangedHandler CountChanged;

    public ChannelTracker(ChannelSettings settings, Guid channelId, object additionalOptions)
    {
        _settings = settings;
        _channelId = channelId;
        _additionalOptions = additionalOptions;
    }

    public int Count
    {
        get { return _count; }
    }

    public void UpdateSettings(ChannelSettings settings)
    {
        _settings = settings;
    }

    public void Process(RecogResult result)
    {
        var live = new HashSet<long>();
        foreach (var group in result.Groups)
            live.Add(group.Group.uniqueBlobID);
        // Blobs that left the frame forget their motion object.
        var gone = new List<long>();
        foreach (var blob in _blobMotionObjects.Keys)
            if (!live.Contains(blob))
                gone.Add(blob);
        foreach (var blob in gone)
            _blobMotionObjects.Remove(blob);

        if (live.Count != _count)
        {
            _count = live.Count;
            CountChanged?.Invoke(0, _count);
        }
    }

    public void ProcessMotionObjFinalResult(long blobUniqueId, Guid motionObjectId)
    {
        _blobMotionObjects[blobUniqueId] = motionObjectId;
    }

    /// <summary>
    /// The motion object the blob last stood on, or Guid.Empty.
    /// </summary>
    public Guid GetMotionObject(long blobUniqueId)
    {
        Guid id;
        return _blobMotionObjects.TryGetValue(blobUniqueId, out id) ? id : Guid.Empty;
    }

    public void Release()
    {
        _blobMotionObjects.Clear();
        _count = 0;
    }
}
