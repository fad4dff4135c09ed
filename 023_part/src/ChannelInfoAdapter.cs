/*
 * Exposes the identity, configuration state, device type, stream formats and rotation settings of
 * one SecChannel as IChannelInfo. Each member reads or writes the channel's members directly, with
 * no caching.
 */
using System;

using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public class ChannelInfoAdapter : IChannelInfo
{
    public SecChannel SecChannel { get; }

    public ChannelInfoAdapter(SecChannel secChannel)
    {
        SecChannel = secChannel;
    }

    /// <summary>
    /// Some interface names differ from the channel's: IsAlternativeStreamActive reads
    /// UseAlternativeStream, and IsSpecialRecorderLicenseActive reads IsOnlyRegistratorChannel.
    /// </summary>
    bool IChannelInfo.IsAlternativeStreamActive => SecChannel.UseAlternativeStream;
    Guid IChannelInfo.Id => SecChannel.Id;
    bool IChannelInfo.IsConfigured => SecChannel.IsConfigured;
    Guid IChannelInfo.DevTypeId => SecChannel.DevTypeId;

    public void SetDevTypeId(Guid devTypeId)
    {
        SecChannel.DevTypeId = devTypeId;
    }

    public VideoStreamFormats MainStreamFormat
    {
        get { return SecChannel.MainStreamSettings.StreamFormat; }
        set { SecChannel.MainStreamSettings.StreamFormat = value; }
    }

    public VideoStreamFormats AltStreamFormat
    {
        get { return SecChannel.AlternativeStreamSettings.StreamFormat; }
        set { SecChannel.AlternativeStreamSettings.StreamFormat = value; }
    }

    public RotationModes AltStreamRotationMode
    {
        get { return SecChannel.AltStreamRotationMode; }
        set { SecChannel.AltStreamRotationMode = value; }
    }

    public RotationModes MainStreamRotationMode
    {
        get { return SecChannel.MainStreamRotationMode; }
        set { SecChannel.MainStreamRotationMode = value; }
    }

    bool IChannelInfo.IsSpecialRecorderLicenseActive => SecChannel.IsOnlyRegistratorChannel;

    
    /// <summary>
    /// Returns the constant 1 without reading the channel; the adapter wraps a single SecChannel.
    /// </summary>
    public int GetAllChannelsCount()
    {
        return 1;
    }
}
