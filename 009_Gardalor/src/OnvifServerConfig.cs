/*
 * Holds the values an ONVIF server is set up from: HTTP and HTTPS ports, the server id, RTSP
 * settings, the plain ONVIF password, and the channel config reader and real-time channel
 * controller. Everything is fixed at construction except the HTTPS port, which has a public setter
 * and can be changed afterwards.
 */
using System;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;


public sealed class OnvifServerConfig
{
    private readonly int _httpOnvifPort;
    /// <summary>
    /// Not readonly, unlike the other fields, because HttpsOnvifPort can be set after construction.
    /// </summary>
    private int _httpsOnvifPort;

    private readonly Guid _serverId;
    private readonly string _plainOnvifPassword;


    public OnvifServerConfig(
        int httpOnvifPort,
        int httpsOnvifPort,
        Guid serverId,
        RTSPServerSettings rtspSettings,
        string plainOnvifPassword,
        IChannelsConfigReader channelsConfigReader,
        IRtChannelsController rtChannelsController)
    {
        _httpOnvifPort = httpOnvifPort;
        HttpsOnvifPort = httpsOnvifPort;
        _serverId = serverId;
        RtspSettings = rtspSettings;
        _plainOnvifPassword = plainOnvifPassword;
        ChannelsConfigReader = channelsConfigReader;
        RtChannelsController = rtChannelsController;
    }

    public int HttpOnvifPort => _httpOnvifPort;

    public int HttpsOnvifPort
    {
        get => _httpsOnvifPort;
        set => _httpsOnvifPort = value;
    }

    public Guid ServerId => _serverId;

    public RTSPServerSettings RtspSettings { get; }

    /// <summary>
    /// Kept as plain text; nothing in this class hashes it.
    /// </summary>
    public string PlainOnvifPassword => _plainOnvifPassword;

    public IChannelsConfigReader ChannelsConfigReader { get; }

    public IRtChannelsController RtChannelsController { get; }
}
