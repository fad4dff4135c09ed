using System;
using System.Collections.Generic;
using System.Linq;
using Basic.Device.CameraService;
using Gardalor.Frames.Sound;
using Gardalor.IpDevices;
using Gardalor.IpDevices.IO;
using Gardalor.IpDevices.PTZ;
using Gardalor.IpDevices.Storage.Archive;

/// <summary>
/// Base of a driver's camera service, the ICameraServiceProvider that the server gets for a channel. The driver
/// adds the device's streams (AddSubStream) and answers for the capabilities and the output sound; this base
/// starts and stops the streams, raises their frames as NewRawFrame, and gives the PTZ and output controllers
/// (wrappers that follow the stream that is their factory through its reconnections) and the archive controller
/// over the archive stream.
/// </summary>
public abstract class CameraServiceProvider : ICameraServiceProvider
{
    private readonly object _sync = new object();
    private readonly Dictionary<ChannelStreamTypes, SubStream> _subStreams = new Dictionary<ChannelStreamTypes, SubStream>();
    internal readonly Dictionary<ChannelStreamTypes, Type> _teleInfoSubStreamsDictionary = new Dictionary<ChannelStreamTypes, Type>();
    internal IArchiveFragmentSource _archiveVideoSubStream;
    private PtzControllerWrapper _ptzController;
    private DigitalOutputsControllerWrapper _digitalOutputsController;
    private ArchiveController _archiveController;

    public event NewRawFrameEventHandler NewRawFrame;

    public event NewRawEventHandler NewEvent;

    /// <summary>Adds a stream of the device; the archive video stream also serves the archive controller.</summary>
    protected void AddSubStream(ChannelStreamTypes streamType, SubStream subStream)
    {
        _subStreams[streamType] = subStream;
        _teleInfoSubStreamsDictionary[streamType] = subStream.GetType();
        if (streamType == ChannelStreamTypes.ArchiveVideo)
            _archiveVideoSubStream = subStream as IArchiveFragmentSource;
        subStream.FrameReceived += frame =>
        {
            var handler = NewRawFrame;
            if (handler != null)
                handler(this, new NewRawFrameEventArgs(streamType, frame));
        };
    }

    /// <summary>Raises an event of the device (motion, inputs …) to the server.</summary>
    protected void OnNewEvent(NewEventEventArgs e)
    {
        var handler = NewEvent;
        if (handler != null)
            handler(this, e);
    }

    public bool IsStreamActive(ChannelStreamTypes streamType)
    {
        SubStream subStream;
        return _subStreams.TryGetValue(streamType, out subStream) && subStream.IsActive;
    }

    public void StartStream(ChannelStreamTypes channelStreamType)
    {
        GetSubstreamByChannelStreamType(channelStreamType).Start();
    }

    public void StopStream(ChannelStreamTypes channelStreamType)
    {
        GetSubstreamByChannelStreamType(channelStreamType).Stop();
    }

    internal SubStream GetSubstreamByChannelStreamType(ChannelStreamTypes streamType)
    {
        SubStream subStream;
        if (!_subStreams.TryGetValue(streamType, out subStream))
            throw new NotSupportedException("The device has no stream " + streamType);
        return subStream;
    }

    /// <summary>Null when no stream of the device makes a PTZ controller.</summary>
    public IPtzController GetPtzController()
    {
        lock (_sync)
        {
            if (_ptzController == null)
            {
                var wrapper = new PtzControllerWrapper(this);
                if (TryReinitialize(wrapper.Reinitialization))
                    _ptzController = wrapper;
            }
            return _ptzController;
        }
    }

    /// <summary>Null when no stream of the device makes an output controller.</summary>
    public IDigitalOutputsController GetDigitalOutputsController()
    {
        lock (_sync)
        {
            if (_digitalOutputsController == null)
            {
                var wrapper = new DigitalOutputsControllerWrapper(this);
                if (TryReinitialize(wrapper.Reinitialization))
                    _digitalOutputsController = wrapper;
            }
            return _digitalOutputsController;
        }
    }

    public IDeviceArchiveController GetDeviceArchiveController()
    {
        lock (_sync)
            return _archiveController ?? (_archiveController = new ArchiveController(this));
    }

    /// <summary>False when no stream of the device makes the controller.</summary>
    private static bool TryReinitialize(Action reinitialization)
    {
        try
        {
            reinitialization();
            return true;
        }
        catch (NotImplementedException)
        {
            return false;
        }
    }

    public abstract IAsyncResult BeginGetCapabilities(AsyncCallback callback, object state);

    public abstract DeviceCapabilities EndGetCapabilities(IAsyncResult asyncResult);

    public abstract void SendSound(RawSoundFrame frame);

    /// <summary>Stops every stream (their controllers clean up as their streams stop).</summary>
    public virtual void Release()
    {
        foreach (var subStream in _subStreams.Values.ToList())
            subStream.Stop();
    }
}
