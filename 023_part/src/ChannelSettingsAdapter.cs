/*
 * Exposes the sound, PTZ, I/O processing, panoramic, washer and PTZ tour settings of one
 * SecChannel as IChannelSettings. Every property reads or writes the matching channel member
 * directly.
 */
using System.Collections.Generic;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Tour;

public class ChannelSettingsAdapter : IChannelSettings
{
    public ChannelSettingsAdapter(SecChannel secChannel)
    {
        SecChannel = secChannel;
    }

    public SecChannel SecChannel { get; }

    int IChannelSettings.SoundVolume
    {
        get => SecChannel.SoundVolume;
        set => SecChannel.SoundVolume = value;
    }

    public PanoramicMode PanoramicMode
    {
        get { return SecChannel.PanoramicMode; }
        set { SecChannel.PanoramicMode = value; }
    }

    /// <summary>
    /// The channel keeps plain bools, so setting any of these four nullable properties to null
    /// stores false. A later read then returns false rather than null.
    /// </summary>
    bool? IChannelSettings.IsIoProcessingActive
    {
        get => SecChannel.IsIOProcessingOn;
        set => SecChannel.IsIOProcessingOn = value.GetValueOrDefault();
    }

    bool? IChannelSettings.IsPtzActive
    {
        get => SecChannel.IsPTZ;
        set => SecChannel.IsPTZ = value.GetValueOrDefault();
    }

    bool? IChannelSettings.IsSoundActive
    {
        get => SecChannel.IsSoundOn;
        set => SecChannel.IsSoundOn = value.GetValueOrDefault();
    }

    bool? IChannelSettings.IsTransmitSoundActive
    {
        get => SecChannel.IsTransmitSoundOn;
        set => SecChannel.IsTransmitSoundOn = value.GetValueOrDefault();
    }

    public WasherParameters WasherParameters
    {
        get { return SecChannel.WasherParameters; }
        set { SecChannel.WasherParameters = value; }
    }

    /// <summary>
    /// The getter hands out the channel's own list, so adding or removing tours through it changes
    /// the channel.
    /// </summary>
    public List<PtzTour> PtzTours
    {
        get { return SecChannel.PTZTours; }
        set { SecChannel.PTZTours = value; }
    }
}
