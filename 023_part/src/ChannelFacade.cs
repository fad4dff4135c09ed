/*
 * Presents one SecChannel through the ChannelDescriptor interface, and every property get and set
 * goes straight to that channel's own members. The constructor builds a ChannelSettingsAdapter and
 * a ChannelInfoAdapter over the same channel. A change made through the facade, either adapter or
 * the channel itself is therefore seen by all of them. Members written as ChannelDescriptor.X are
 * explicit interface implementations, so only a ChannelDescriptor reference can reach them. The
 * public members also work on the concrete type.
 */
using System;
using System.Collections.Generic;

using Gardalor.Config;
using Gardalor.IpDevices.NetworkPorts;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Tour;

public class ChannelFacade : ChannelDescriptor
{
    /// <summary>
    /// The adapters keep the channel given to the constructor, so assigning a different channel to
    /// this public field afterwards leaves ChannelInfo and ChannelSettings reading the earlier one.
    /// </summary>
    public SecChannel SecChannel;
    private readonly IChannelInfo _channelInfo;
    private readonly IChannelSettings _channelSettings;

    public ChannelFacade(SecChannel secChannel)
    {
        SecChannel = secChannel;
        _channelSettings = new ChannelSettingsAdapter(secChannel);
        _channelInfo = new ChannelInfoAdapter(secChannel);
    }

    IChannelInfo ChannelDescriptor.ChannelInfo => _channelInfo;
    IChannelSettings ChannelDescriptor.ChannelSettings => _channelSettings;

    /// <summary>
    /// This is write-only through the interface. The value is read back through
    /// IChannelInfo.DevTypeId on the info adapter, which reads the same channel.
    /// </summary>
    Guid ChannelDescriptor.DevTypeId
    {
        set => SecChannel.DevTypeId = value;
    }

    public OnvifSettings OnvifSettings
    {
        get { return SecChannel.OnvifSettings; }
        set { SecChannel.OnvifSettings = value; }
    }

    string ChannelDescriptor.AddressPoint => SecChannel.AddressPoint;
    /// <summary>
    /// AddressPoint is read-only on the interface, so changes go through this method.
    /// </summary>
    public void SetAddressPoint(string addressPoint)
    {
        SecChannel.AddressPoint = addressPoint;
    }

    bool ChannelDescriptor.IsMultiChannelServer
    {
        get => SecChannel.IsMultiChannelServer;
        set => SecChannel.IsMultiChannelServer = value;
    }

    int ChannelDescriptor.ChannelNum
    {
        get => SecChannel.ChannelNum;
        set => SecChannel.ChannelNum = value;
    }

    string ChannelDescriptor.Login
    {
        get => SecChannel.Login;
        set => SecChannel.Login = value;
    }

    string ChannelDescriptor.Ip
    {
        get => SecChannel.Ip;
        set => SecChannel.Ip = value;
    }

    string ChannelDescriptor.Password
    {
        get => SecChannel.Password;
        set => SecChannel.Password = value;
    }

    bool ChannelDescriptor.IsIpv6Active
    {
        get => SecChannel.IsIpv6Enabled;
        set => SecChannel.IsIpv6Enabled = value;
    }

    /// <summary>
    /// The channel stores a plain bool, so a null set is stored as false: setting null and reading
    /// it back yields false, not null. The three nullable properties below follow the same rule.
    /// </summary>
    bool? ChannelDescriptor.IsProxyActive
    {
        get => SecChannel.IsProxyEnabled;
        set => SecChannel.IsProxyEnabled = value.GetValueOrDefault();
    }

    bool? ChannelDescriptor.IsNarrowActive
    {
        get => SecChannel.IsNarrow;
        set => SecChannel.IsNarrow = value.GetValueOrDefault();
    }

    bool? ChannelDescriptor.IsUseAlternativeDecoder
    {
        get => SecChannel.IsUseAlternativeDecoder;
        set => SecChannel.IsUseAlternativeDecoder = value.GetValueOrDefault();
    }

    bool? ChannelDescriptor.IsUseDXVA
    {
        get => SecChannel.IsUseDXVA;
        set => SecChannel.IsUseDXVA = value.GetValueOrDefault();
    }

    public Dictionary<int, ExternalNetworkPortInfo> ExternalNetworkPorts
    {
        get { return SecChannel.ExternalNetworkPorts; }
        set { SecChannel.ExternalNetworkPorts = value; }
    }

    public RotationModes MainStreamRotationMode
    {
        get { return SecChannel.MainStreamRotationMode; }
        set { SecChannel.MainStreamRotationMode = value; }
    }

    public RotationModes AltStreamRotationMode
    {
        get { return SecChannel.AltStreamRotationMode; }
        set { SecChannel.AltStreamRotationMode = value; }
    }

    public SubStreamParameters MainStreamSettings => SecChannel.MainStreamSettings;

    public SubStreamParameters AlternativeStreamSettings => SecChannel.AlternativeStreamSettings;

    /// <summary>
    /// Reads and writes the format inside MainStreamSettings, which is the same value that
    /// ChannelInfoAdapter.MainStreamFormat exposes.
    /// </summary>
    public VideoStreamFormats MainStreamFormat
    {
        get { return SecChannel.MainStreamSettings.StreamFormat; }
        set { SecChannel.MainStreamSettings.StreamFormat = value; }
    }

    public VideoStreamFormats AltStreamFormat
    {
        get { return SecChannel.AlternativeStreamSettings.StreamFormat;  }
        set { SecChannel.AlternativeStreamSettings.StreamFormat = value; }
    }

    /// <summary>
    /// Both Extract methods return whatever the channel builds, and the facade adds nothing to the
    /// result.
    /// </summary>
    public ConnectionParameters ExtractConnectionParameters()
    {
        return SecChannel.ExtractConnectionParameters();
    }

    public SubStreamParameters[] ExtractSubStreamParameters()
    {
        return SecChannel.ExtractSubStreamParameters();
    }
}
