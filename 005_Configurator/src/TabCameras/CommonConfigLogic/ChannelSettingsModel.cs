using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Config;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;

namespace Configurator
{
    /// <summary>What the camera editors show of one channel or of a group of channels (the counts: over the group).</summary>
    internal interface IChannelGeneralSettings
    {
        Guid Id { get; }

        Guid DevTypeId { get; }

        VideoStreamFormats MainStreamFormat { get; }

        VideoStreamFormats AltStreamFormat { get; }

        RotationModes MainStreamRotationMode { get; }

        RotationModes AltStreamRotationMode { get; }

        bool IsAlternativeStreamActive { get; }

        bool IsSpecialRecorderLicenseActive { get; }

        /// <summary>A device type is chosen and the camera has an address (for a group: each camera).</summary>
        bool IsConfigured { get; }

        int GetAllChannelsCount();

        int GetCountOfChannelsWithNarrowActive();
    }

    /// <summary>The sound, transmitted sound, PTZ and I/O of one channel or of a group (null: the group differs).</summary>
    internal interface IChannelCameraFeaturesSettings
    {
        PanoramicMode PanoramicMode { set; }

        bool? IsSoundActive { get; set; }

        bool? IsTransmitSoundActive { get; set; }

        bool? IsPtzActive { get; set; }

        bool? IsIoProcessingActive { get; set; }

        /// <summary>The live sound's volume (for a group: the cameras' common one, 0 when they differ).</summary>
        int SoundVolume { get; set; }

        int GetAllChannelsCount();

        int GetCountOfChannelsWithSoundActive();

        int GetCountOfChannelsWithTransmitSoundActive();

        int GetCountOfChannelsWithPtzActive();

        int GetCountOfChannelsWithIoActive();
    }

    /// <summary>The connection of one channel or of a group: address, login, streams, decoding (null: the group differs).</summary>
    internal interface IChannelConnectionSettings
    {
        IChannelCameraFeaturesSettings CameraFeaturesSettings { get; }

        IChannelGeneralSettings ChannelGeneralSettings { get; }

        Guid DevTypeId { set; }

        string AddressPoint { get; }

        SubStreamParameters MainStreamSettings { get; }

        SubStreamParameters AlternativeStreamSettings { get; }

        string Ip { get; set; }

        OnvifSettings OnvifSettings { get; set; }

        Dictionary<int, ExternalNetworkPortInfo> ExternalNetworkPorts { get; set; }

        RotationModes MainStreamRotationMode { get; set; }

        RotationModes AltStreamRotationMode { get; set; }

        bool IsMultiChannelServer { get; set; }

        int ChannelNum { get; set; }

        bool IsIpv6Active { get; set; }

        string Login { get; set; }

        string Password { get; set; }

        VideoStreamFormats MainStreamFormat { get; set; }

        VideoStreamFormats AltStreamFormat { get; set; }

        bool? IsNarrow { get; set; }

        bool? IsProxyActive { get; set; }

        bool? IsUseAlternativeDecoder { get; set; }

        bool? IsUseDXVA { get; set; }

        void ApplyTextSettings();

        int GetCountOfChannelsWithSelectedMainStreamFormat(VideoStreamFormats selectedStreamFormat);

        int GetCountOfChannelsWithSelectedAltStreamFormat(VideoStreamFormats selectedStreamFormat);

        int GetCountOfChannelsWithAltStreamIsActive();

        int GetCountOfChannelsWithProxyIsActive();

        int GetCountOfChannelsWithAltDecoderIsActive();

        int GetCountOfChannelsWithDxvaIsActive();

        ConnectionParameters ExtractConnectionParameters();

        SubStreamParameters[] ExtractSubStreamParameters();
    }

}

/// <summary>What the camera editors show of one channel.</summary>
internal class ChannelGeneralSettings : Configurator.IChannelGeneralSettings
{
    private readonly SecChannel _secChannel;

    public ChannelGeneralSettings(SecChannel secChannel)
    {
        _secChannel = secChannel;
    }

    /// <summary>The channel itself (the connection diagnostics check its ports).</summary>
    public SecChannel SecChannel
    {
        get { return _secChannel; }
    }

    public Guid Id
    {
        get { return _secChannel.Id; }
    }

    public Guid DevTypeId
    {
        get { return _secChannel.DevTypeId; }
    }

    public VideoStreamFormats MainStreamFormat
    {
        get { return _secChannel.MainStreamSettings.StreamFormat; }
    }

    public VideoStreamFormats AltStreamFormat
    {
        get { return _secChannel.AlternativeStreamSettings.StreamFormat; }
    }

    public RotationModes MainStreamRotationMode
    {
        get { return _secChannel.MainStreamRotationMode; }
    }

    public RotationModes AltStreamRotationMode
    {
        get { return _secChannel.AltStreamRotationMode; }
    }

    public bool IsAlternativeStreamActive
    {
        get { return _secChannel.UseAlternativeStream; }
    }

    public bool IsSpecialRecorderLicenseActive
    {
        get { return _secChannel.IsSpecialRecorderLicense; }
    }

    /// <summary>A device type is chosen and the camera has an address.</summary>
    public bool IsConfigured
    {
        get { return _secChannel.DevTypeId != Guid.Empty && !string.IsNullOrEmpty(_secChannel.AddressPoint); }
    }

    public int GetAllChannelsCount()
    {
        return 1;
    }

    public int GetCountOfChannelsWithNarrowActive()
    {
        return _secChannel.IsNarrow ? 1 : 0;
    }
}

/// <summary>The general settings of one channel, as the analytics and archive settings name them.</summary>
internal class ConcreteChannelGeneralSettings : ChannelGeneralSettings
{
    public ConcreteChannelGeneralSettings(SecChannel secChannel)
        : base(secChannel)
    {
    }
}

/// <summary>The sound, transmitted sound, PTZ and I/O of one channel, and its sound volume.</summary>
internal class CameraFeaturesSettings : Configurator.IChannelCameraFeaturesSettings
{
    private readonly SecChannel _secChannel;

    public CameraFeaturesSettings(SecChannel secChannel)
    {
        _secChannel = secChannel;
    }

    /// <summary>The channel whose features these are (the I/O and sound-output tests open its live channel).</summary>
    public SecChannel SecChannel => _secChannel;

    public PanoramicMode PanoramicMode
    {
        get { return _secChannel.PanoramicMode; }
        set { _secChannel.PanoramicMode = value; }
    }

    public bool? IsSoundActive
    {
        get { return _secChannel.IsSoundOn; }
        set { _secChannel.IsSoundOn = value.GetValueOrDefault(); }
    }

    public bool? IsTransmitSoundActive
    {
        get { return _secChannel.IsTransmitSoundOn; }
        set { _secChannel.IsTransmitSoundOn = value.GetValueOrDefault(); }
    }

    public bool? IsPtzActive
    {
        get { return _secChannel.IsPTZ; }
        set { _secChannel.IsPTZ = value.GetValueOrDefault(); }
    }

    public bool? IsIoProcessingActive
    {
        get { return _secChannel.IsIOEnabled; }
        set { _secChannel.IsIOEnabled = value.GetValueOrDefault(); }
    }

    public int SoundVolume
    {
        get { return _secChannel.SoundVolume; }
        set { _secChannel.SoundVolume = value; }
    }

    /// <summary>The lens washer's parameters (null: none stored).</summary>
    public WasherParameters WasherParameters
    {
        get { return _secChannel.WasherParameters; }
        set { _secChannel.WasherParameters = value; }
    }

    /// <summary>The channel's PTZ tours (the PTZ tab's tours editor).</summary>
    public List<Gardalor.Tour.PtzTour> PtzTours
    {
        get { return _secChannel.PTZTours; }
        set { _secChannel.PTZTours = value; }
    }

    public int GetAllChannelsCount()
    {
        return 1;
    }

    public int GetCountOfChannelsWithSoundActive()
    {
        return _secChannel.IsSoundOn ? 1 : 0;
    }

    public int GetCountOfChannelsWithTransmitSoundActive()
    {
        return _secChannel.IsTransmitSoundOn ? 1 : 0;
    }

    public int GetCountOfChannelsWithPtzActive()
    {
        return _secChannel.IsPTZ ? 1 : 0;
    }

    public int GetCountOfChannelsWithIoActive()
    {
        return _secChannel.IsIOEnabled ? 1 : 0;
    }
}

/// <summary>The connection of one channel (the camera editors' Connection tab): it reads and writes the channel itself.</summary>
internal class ChannelConnectionSettings : Configurator.IChannelConnectionSettings
{
    public ChannelConnectionSettings(SecChannel secChannel)
    {
        SecChannel = secChannel;
        ChannelGeneralSettings = new ChannelGeneralSettings(secChannel);
        CameraFeaturesSettings = new CameraFeaturesSettings(secChannel);
    }

    public SecChannel SecChannel { get; private set; }

    public CameraFeaturesSettings CameraFeaturesSettings { get; private set; }

    Configurator.IChannelCameraFeaturesSettings Configurator.IChannelConnectionSettings.CameraFeaturesSettings
    {
        get { return CameraFeaturesSettings; }
    }

    public ChannelGeneralSettings ChannelGeneralSettings { get; private set; }

    Configurator.IChannelGeneralSettings Configurator.IChannelConnectionSettings.ChannelGeneralSettings
    {
        get { return ChannelGeneralSettings; }
    }

    public CameraFeaturesSettings GetCameraFeaturesSettings()
    {
        return CameraFeaturesSettings;
    }

    public Guid DevTypeId
    {
        get { return SecChannel.DevTypeId; }
        set { SecChannel.DevTypeId = value; }
    }

    public string AddressPoint
    {
        get { return SecChannel.AddressPoint; }
        set { SecChannel.AddressPoint = value; }
    }

    public SubStreamParameters MainStreamSettings
    {
        get { return SecChannel.MainStreamSettings; }
    }

    public SubStreamParameters AlternativeStreamSettings
    {
        get { return SecChannel.AlternativeStreamSettings; }
    }

    public string Ip
    {
        get { return SecChannel.Ip; }
        set { SecChannel.Ip = value; }
    }

    public OnvifSettings OnvifSettings
    {
        get { return SecChannel.OnvifSettings; }
        set { SecChannel.OnvifSettings = value; }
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

    public bool IsMultiChannelServer
    {
        get { return SecChannel.IsMultiChannelServer; }
        set { SecChannel.IsMultiChannelServer = value; }
    }

    public int ChannelNum
    {
        get { return SecChannel.ChannelNum; }
        set { SecChannel.ChannelNum = value; }
    }

    public bool IsIpv6Active
    {
        get { return SecChannel.IsIpv6Enabled; }
        set { SecChannel.IsIpv6Enabled = value; }
    }

    public string Login
    {
        get { return SecChannel.Login; }
        set { SecChannel.Login = value; }
    }

    public string Password
    {
        get { return SecChannel.Password; }
        set { SecChannel.Password = value; }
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

    public bool? IsNarrow
    {
        get { return SecChannel.IsNarrow; }
        set { SecChannel.IsNarrow = value.GetValueOrDefault(); }
    }

    public bool? IsProxyActive
    {
        get { return SecChannel.IsProxyEnabled; }
        set { SecChannel.IsProxyEnabled = value.GetValueOrDefault(); }
    }

    public bool? IsUseAlternativeDecoder
    {
        get { return SecChannel.IsUseAlternativeDecoder; }
        set { SecChannel.IsUseAlternativeDecoder = value; }
    }

    public bool? IsUseDXVA
    {
        get { return SecChannel.IsUseDXVA; }
        set { SecChannel.IsUseDXVA = value.GetValueOrDefault(); }
    }

    /// <summary>The texts are written to the channel as they are typed; nothing waits.</summary>
    public void ApplyTextSettings()
    {
    }

    public int GetCountOfChannelsWithSelectedMainStreamFormat(VideoStreamFormats selectedStreamFormat)
    {
        return MainStreamFormat == selectedStreamFormat ? 1 : 0;
    }

    public int GetCountOfChannelsWithSelectedAltStreamFormat(VideoStreamFormats selectedStreamFormat)
    {
        return SecChannel.UseAlternativeStream && AltStreamFormat == selectedStreamFormat ? 1 : 0;
    }

    public int GetCountOfChannelsWithAltStreamIsActive()
    {
        return SecChannel.UseAlternativeStream ? 1 : 0;
    }

    public int GetCountOfChannelsWithProxyIsActive()
    {
        return SecChannel.IsProxyEnabled ? 1 : 0;
    }

    public int GetCountOfChannelsWithAltDecoderIsActive()
    {
        return SecChannel.IsUseAlternativeDecoder == true ? 1 : 0;
    }

    public int GetCountOfChannelsWithDxvaIsActive()
    {
        return SecChannel.IsUseDXVA ? 1 : 0;
    }

    public ConnectionParameters ExtractConnectionParameters()
    {
        return SecChannel.ExtractConnectionParameters();
    }

    public SubStreamParameters[] ExtractSubStreamParameters()
    {
        return new[] { SecChannel.MainStreamSettings, SecChannel.AlternativeStreamSettings };
    }
}
