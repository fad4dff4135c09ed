/*
 * Answers the media part of an ONVIF-style SOAP service for the camera channels known to the
 * system. The list calls walk the channels from the channel provider and build one entry per
 * channel or per usable stream. The single-item lookups parse a token into a channel id and stream
 * key, find the channel in configuration and hand it to the profile generator. Stream URIs come
 * from the channel provider, built from the host the request arrived on. Every other IMedia
 * operation throws NotImplementedException, and the only state is the four collaborators set once
 * in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Gardalor;
using Gardalor.ClientServer.Onvif.ServiceReferences.Media;
using Gardalor.Config;
using Gardalor.IpDevices;

/// <summary>
/// Implements the generated IMedia contract, so every operation in it has to exist here even when
/// it only throws; removing a stub breaks the build rather than just the endpoint.
/// </summary>
internal class OnvifMediaService : IMedia
{
    /// <summary>
    /// Used only by the token-based lookups, which resolve a channel straight from configuration
    /// instead of from the provider's ONVIF-compatible list.
    /// </summary>
    private readonly IChannelsConfigReader _channelsConfigReader;
    /// <summary>
    /// Source of the channel list walked by the three list operations, of the per-format
    /// distribution check used for profiles, and of the final RTSP address in GetStreamUri.
    /// </summary>
    private readonly OnvifChannelProvider _channelProvider;
    /// <summary>
    /// Gives live resolution and frame rate per channel and stream type; only GetVideoSources reads
    /// it, so those values reflect current statistics, not configured settings.
    /// </summary>
    private readonly StreamStatisticsUpdater _streamStatisticsUpdater;
    /// <summary>
    /// Builds every profile and configuration object, so the lists and the single-token lookups
    /// return objects produced by the same code for a given channel and key.
    /// </summary>
    private readonly OnvifProfileGenerator _profileGenerator;
    /// <summary>
    /// Parameters are stored in order with no null checks, so a missing collaborator surfaces only
    /// as a NullReferenceException on the first call that uses it.
    /// </summary>
    public OnvifMediaService(
                IChannelsConfigReader channelsConfigReader,
                OnvifChannelProvider rtspSpecificInfoProvider,
                StreamStatisticsUpdater streamStatisticsProvider,
                OnvifProfileGenerator onvifObjectsGenerator)
    {
        this._channelsConfigReader = channelsConfigReader;
        this._channelProvider = rtspSpecificInfoProvider;
        this._streamStatisticsUpdater = streamStatisticsProvider;
        this._profileGenerator = onvifObjectsGenerator;
    }
    #region Device Service

    public static string BuildMediaEndpoint(string baseAddress)
    {
        return string.Format("{0}{1}", baseAddress, "/onvif/media");
    }




    #endregion

    #region Media Service

    /// <summary>
    /// Builds one video source per ONVIF-compatible channel and reports the resolution and frame
    /// rate of whichever of its two streams is larger; the request argument is never read.
    /// </summary>
    public GetVideoSourcesResponse GetVideoSources(GetVideoSourcesRequest request)
    {
        var videoSources = new List<VideoSource>();
        foreach (var secChannel in this._channelProvider.GetOnvifCompatibleSecChannels())
        {
            // Both streams are queried for every channel even though only one is reported, because
            // the comparison below needs both values.
            var resolutionMain = _streamStatisticsUpdater.GetResolution(secChannel.Id, ChannelStreamTypes.Main);
            var resolutionSub = _streamStatisticsUpdater.GetResolution(secChannel.Id, ChannelStreamTypes.Alternative);
            // The choice rests only on the GetSquare values of the two resolutions, not on which
            // stream is configured as main.
            var square = resolutionMain.GetSquare();
            var squareSub = resolutionSub.GetSquare();
            // Strictly greater, so a tie picks the alternative stream: if main yields 2073600 and
            // alternative 230400, main is used; if both yield the same value, the alternative
            // stream's resolution and frame rate are reported.
            var isMainStream = square > squareSub;
            var streamType = isMainStream ? ChannelStreamTypes.Main : ChannelStreamTypes.Alternative;
            var resolutionLag = isMainStream ? resolutionMain : resolutionSub;
            // Frame rate is taken for the same stream type that supplied the resolution, so the
            // reported pair always describes one stream.
            var frameRate = _streamStatisticsUpdater.GetFramerate(secChannel.Id, streamType);

            var videoResolution = new VideoResolution
            {
                Height = resolutionLag.Height,
                Width = resolutionLag.Width
            };
            var videoSource = new VideoSource
            {
                token = secChannel.Id.ToString(),
                Framerate = (float)frameRate,      /* Frame rate -> FPS */
                Resolution = videoResolution
            };
            videoSources.Add(videoSource);
        }
        // With no compatible channels the response carries an empty array, not null.
        var videoSourcesArr = videoSources.ToArray();
        return new GetVideoSourcesResponse
        {
            VideoSources = videoSourcesArr
        };
    }

    /// <summary>
    /// Lists one audio source for each ONVIF-compatible channel whose sound is switched on;
    /// channels without sound are skipped entirely, and the request is ignored.
    /// </summary>
    public GetAudioSourcesResponse GetAudioSources(GetAudioSourcesRequest request)
    {
        var audioSources = new List<AudioSource>();
        foreach (var secChannel in this._channelProvider.GetOnvifCompatibleSecChannels())
        {
            if (!secChannel.IsSoundOn)
                continue;
            var audioSource = new AudioSource
            {
                token = secChannel.Id.ToString(),
                Channels = 1
            };
            audioSources.Add(audioSource);
        }
        var audioSourcesArr = audioSources.ToArray();
        return new GetAudioSourcesResponse
        {
            AudioSources = audioSourcesArr
        };
    }

    /// <summary>
    /// Builds up to two profiles per channel, one for the main stream and one for the alternative
    /// stream, keeping only streams whose format the provider can distribute; a channel can
    /// therefore contribute zero, one or two profiles.
    /// </summary>
    public GetProfilesResponse GetProfiles(GetProfilesRequest request)
    {
        var profiles = new List<Profile>();
        foreach (var secChannel in this._channelProvider.GetOnvifCompatibleSecChannels())
        {
            // The main stream's settings are read for every channel without a guard, so each
            // channel in the list must have MainStreamSettings.
            var mainStreamFormat = secChannel.MainStreamSettings.StreamFormat;
            // Unsupported main formats are skipped silently rather than failing the whole call, so
            // one bad channel does not hide the others.
            if (this._channelProvider.IsVideoStreamFormatDistributionSupported(mainStreamFormat))
            {
                // The key pairs the channel id with the stream type; the token-based lookups below
                // recover such a key with StreamToken.Parse, so the profile token must be built
                // from a key of this form.
                var profileKey = new StreamToken(secChannel.Id, StreamTypes.Main);
                var profile = this._profileGenerator.GenerateProfile(secChannel, profileKey);
                profiles.Add(profile);
            }
            // The alternative stream is exposed under StreamTypes.Alternative. Its settings are not read
            // unless UseAlternativeStream is set.
            if (secChannel.UseAlternativeStream)
            {
                // Read only inside the UseAlternativeStream branch, so channels without an
                // alternative stream need no AlternativeStreamSettings.
                var altStreamFormat = secChannel.AlternativeStreamSettings.StreamFormat;
                if (this._channelProvider.IsVideoStreamFormatDistributionSupported(altStreamFormat))
                {
                    // Same channel id with StreamTypes.Alternative, giving the second profile a
                    // key distinct from the main one.
                    var profileKey = new StreamToken(secChannel.Id, StreamTypes.Alternative);
                    var profile = this._profileGenerator.GenerateProfile(secChannel, profileKey);
                    profiles.Add(profile);
                }
            }
        }
        // An empty result gives an empty Profiles array, which a client sees as a device with no
        // media profiles.
        var profilesArr = profiles.ToArray();
        return new GetProfilesResponse
        {
            Profiles = profilesArr
        };
    }

    // Request structure
    /* 
     * 
     * <GetProfile xmlns="http://www.onvif.org/ver20/media/wsdl">
	    <ProfileToken>00000000000000000000000000000201</ProfileToken>
     * </GetProfile> 
     */
    // Response structure
    /*
     * <GetProfileResponse xmlns="http://www.onvif.org/ver20/media/wsdl">
	    <Profile fixed="true" token="00000000000000000000000000000201">
		    <Name>00000000000000000000000000000201</Name>
		    <VideoSourceConfiguration token="00000000000000000000000000000201">
			    <Name>00000000000000000000000000000201-VideoSourceConfig</Name>
			    <UseCount>0</UseCount>
			    <SourceToken>00000000000000000000000000000201</SourceToken>
			    <Bounds height="1536" width="2048" y="0" x="0"/>
		    </VideoSourceConfiguration>
     * </GetProfileResponse> 
     */
    public Profile GetProfile(string profileToken)
    {
        // The token is parsed before any lookup, so a malformed token fails inside
        // StreamToken.Parse and never reaches the channel check below.
        var profileKey = StreamToken.Parse(profileToken);
        SecChannel secChannel;
        // The channel is looked up in configuration directly, without the ONVIF-compatible filter
        // or the format check used by GetProfiles, so a token for a channel that GetProfiles would
        // not list can still return a profile here.
        if (!ChannelConfigExtensions.TryGetChannelDefinition(this._channelsConfigReader, profileKey.ChannelId, out secChannel))
        {
            // Thrown as ArgumentException carrying the raw token, so a caller can see exactly
            // which token failed to resolve.
            throw new ArgumentException(string.Format("Can't find channel for ProfileToken - {0}", profileToken));
        }
        // The parsed key, including its stream type, goes to the generator, so the main and
        // alternative tokens of one channel yield different profiles.
        var profile = this._profileGenerator.GenerateProfile(secChannel, profileKey);
        return profile;
    }

    // Request structure
    /*
     * <GetVideoSourceConfiguration xmlns="http://www.onvif.org/ver20/media/wsdl">
        <ConfigurationToken>00000000000000000000000000000201</ConfigurationToken>
       </GetVideoSourceConfiguration>
     */
    // Response structure
    /*
    * <GetVideoSourceConfigurationResponse xmlns="http://www.onvif.org/ver20/media/wsdl">
        <Configuration token="00000000000000000000000000000201">
	        <Name>00000000000000000000000000000201-VideoSourceConfig</Name>
	        <UseCount>7</UseCount>
	        <SourceToken>00000000000000000000000000000201</SourceToken>
	        <Bounds height="1536" width="2048" y="0" x="0"/>
        </Configuration>
       </GetVideoSourceConfigurationResponse>
    */
    public VideoSourceConfiguration GetVideoSourceConfiguration(string configurationToken)
    {
        // The configuration token is parsed with the same StreamToken format as profile tokens, so
        // one token can name both a profile and its video source configuration.
        var profileKey = StreamToken.Parse(configurationToken);
        SecChannel secChannel;
        // Same direct configuration lookup as GetProfile; only the channel id from the token is
        // checked, not its stream type.
        if (!ChannelConfigExtensions.TryGetChannelDefinition(this._channelsConfigReader, profileKey.ChannelId, out secChannel))
        {
            throw new ArgumentException(string.Format("Can't find channel for VideoSourceConfigToken - {0}", configurationToken));
        }
        // Built fresh by the generator on each call; nothing is cached, so a configuration change
        // shows up on the next request.
        var configuration = this._profileGenerator.GenerateVideoSourceConfiguration(secChannel, profileKey);
        return configuration;
    }

    /*
    * Request structure
    * <GetVideoEncoderConfiguration xmlns="http://www.onvif.org/ver20/media/wsdl">
        <ConfigurationToken>00000000000000000000000000000201</ConfigurationToken>
       </GetVideoEncoderConfiguration>
    */
    /*
   * Response structure
   * <GetVideoEncoderConfigurationResponse xmlns="http://www.onvif.org/ver20/media/wsdl">
        <Configuration token="00000000000000000000000000000201" GovLength="30" Profile="Main" UseCount="13">
	       <Name>00000000000000000000000000000201</Name>
	       <Encoding>H264</Encoding>
	       <Resolution>
		      <Width>1024</Width>
		      <Height>576</Height>
	       </Resolution>
	       <Quality>3</Quality>
	       <RateControl>
		      <FrameRateLimit>5</FrameRateLimit>
		      <EncodingInterval>1</EncodingInterval>
		      <BitrateLimit>5000</BitrateLimit>
	       </RateControl>
	       <H264 xmlns="http://www.onvif.org/ver20/media">
		      <GovLength>30</GovLength>
		      <H264Profile>Main</H264Profile>
	       </H264>
	       <SessionTimeout>PT60S</SessionTimeout>
	       <Multicast>
		      <Address>
			     <Type>IPv4</Type>
			     <IPv4Address>0.0.0.0</IPv4Address>
		      </Address>
		      <Port>0</Port>
		      <TTL>0</TTL>
		      <AutoStart>false</AutoStart>
	       </Multicast>
        </Configuration>
        <GuaranteedFrameRate>true</GuaranteedFrameRate>
       </GetVideoEncoderConfigurationResponse>
    */
    public VideoEncoderConfiguration GetVideoEncoderConfiguration(string configurationToken)
    {
        // A profile token may be passed here as well, since both are parsed as a StreamToken.
        var profileKey = StreamToken.Parse(configurationToken);
        SecChannel secChannel;
        // A missing channel is reported the same way as in the other lookups, with only the
        // message naming the kind of token that failed.
        if (!ChannelConfigExtensions.TryGetChannelDefinition(this._channelsConfigReader, profileKey.ChannelId, out secChannel))
        {
            throw new ArgumentException(string.Format("Can't find channel for VideoEncoderConfigToken - {0}", configurationToken));
        }
        // The stream key from the token decides which stream's encoder settings the generator
        // describes.
        var configuration = this._profileGenerator.GenerateVideoEncoderConfiguration(secChannel, profileKey);
        return configuration;
    }

    // Request structure
    /* 
     * <GetAudioSourceConfiguration xmlns="http://www.onvif.org/ver20/media/wsdl">
           <ConfigurationToken>00000000000000000000000000000201</ConfigurationToken>
       </GetAudioSourceConfiguration> 
     */
    // Response structure
    /*
     * <GetAudioSourceConfigurationResponse xmlns="http://www.onvif.org/ver20/media/wsdl">
	    <Configuration token="00000000000000000000000000000201">
		    <Name>00000000000000000000000000000201-AudioSourceConfig</Name>
		    <UseCount>2</UseCount>
		    <SourceToken>00000000000000000000000000000201</SourceToken>
	    </Configuration>
     * </GetAudioSourceConfigurationResponse> 
     */
    public AudioSourceConfiguration GetAudioSourceConfiguration(string configurationToken)
    {
        // Parsed and resolved the same way as the video lookups, so a malformed token fails inside
        // StreamToken.Parse.
        var profileKey = StreamToken.Parse(configurationToken);
        SecChannel secChannel;
        // No IsSoundOn check is made, unlike GetAudioSources, so a channel with sound off can
        // still return an audio source configuration here.
        if (!ChannelConfigExtensions.TryGetChannelDefinition(this._channelsConfigReader, profileKey.ChannelId, out secChannel))
        {
            throw new ArgumentException(string.Format("Can't find channel for AudioSourceConfigToken - {0}", configurationToken));
        }
        // The generator receives both the channel and the key, so it alone decides what the
        // configuration holds for this stream.
        var configuration = this._profileGenerator.GenerateAudioSourceConfiguration(secChannel, profileKey);
        return configuration;
    }

    // Request structure
    /* 
     * <GetAudioEncoderConfiguration xmlns="http://www.onvif.org/ver20/media/wsdl">
           <ConfigurationToken>00000000000000000000000000000201</ConfigurationToken>
       </GetAudioEncoderConfiguration> 
     */
    // Response structure
    /*
     * <GetAudioEncoderConfigurationResponse xmlns="http://www.onvif.org/ver20/media/wsdl">
	    <Configuration xmlns:c14n="http://www.w3.org/2001/10/xml-exc-c14n#" xmlns:tt="http://www.onvif.org/ver10/schema" token="00000000000000000000000000000201" UseCount="8">
		    <Name>00000000000000000000000000000201</Name>
		    <Encoding>G711</Encoding>
            <Bitrate>64</Bitrate>
		    <SampleRate>8000</SampleRate>
		    <Multicast>
			    <Address>
				    <Type>IPv4</Type>
				    <IPv4Address>0.0.0.0</IPv4Address>
			    </Address>
			    <Port>0</Port>
			    <TTL>0</TTL>
			    <AutoStart>false</AutoStart>
		    </Multicast>
		    <SessionTimeout>PT60S</SessionTimeout>
        </Configuration>
       </GetAudioEncoderConfigurationResponse> 
     */
    public AudioEncoderConfiguration GetAudioEncoderConfiguration(string configurationToken)
    {
        // Same token format and resolution path as the other audio lookup, so both audio
        // configurations of a profile use one token.
        var profileKey = StreamToken.Parse(configurationToken);
        SecChannel secChannel;
        // The channel must exist in configuration; its sound flag is not checked here either.
        if (!ChannelConfigExtensions.TryGetChannelDefinition(this._channelsConfigReader, profileKey.ChannelId, out secChannel))
        {
            throw new ArgumentException(string.Format("Can't find channel for AudioEncoderConfigToken - {0}", configurationToken));
        }
        // Generated on each call from current channel settings, with no caching between requests.
        var configuration = this._profileGenerator.GenerateAudioEncoderConfiguration(secChannel, profileKey);
        return configuration;
    }

    // Responce structure
    /* 
     * <GetStreamUriResponse xmlns="http://www.onvif.org/ver20/media/wsdl">
	    <MediaUri>
		    <Uri>rtsp://host:554/c73db0007bda46f48bbb686a72e97b58_00000000000000000000000000000002</Uri>
		    <InvalidAfterConnect>false</InvalidAfterConnect>
		    <InvalidAfterReboot>false</InvalidAfterReboot>
		    <Timeout>PT0S</Timeout>
	    </MediaUri>
       </GetStreamUriResponse>
     */
    public MediaUri GetStreamUri(StreamSetup streamSetup, string profileToken)
    {
        // Only unicast delivery is accepted: RTPMulticast or a UDP transport is rejected. A null
        // setup or transport passes, because the null-conditional comparisons are false, so
        // Stream=RTPUnicast with Protocol=RTSP passes while Protocol=UDP throws.
        if ((streamSetup?.Stream == StreamType.RTPMulticast) || streamSetup?.Transport?.Protocol == TransportProtocol.UDP)
            throw new ArgumentException("Requested RTSP stream parameters not supported");
        // The host comes from the incoming message's Via address, so the URI names the interface
        // the client actually reached. OperationContext.Current is null outside a WCF operation,
        // so this method must run inside a service call.
        var addr = OperationContext.Current.IncomingMessageProperties.Via.Host;
        // Unlike the other token lookups there is no configuration check here; an unknown channel
        // id is handed to the channel provider as is.
        var profileKey = StreamToken.Parse(profileToken);
        var uri = this._channelProvider.GetStreamUri(addr, profileKey);
        return new MediaUri
        {
            Uri = uri,
            Timeout = "PT0S"    /*Session persists indefinitely */
        };
    }

    #endregion

    #region Not Supported functions

    /// <summary>
    /// Capabilities are not reported, so a client that asks for them first gets a fault before any
    /// other call.
    /// </summary>
    public Capabilities GetServiceCapabilities()
    {
        throw new NotImplementedException("GetServiceCapabilities");
    }

    /// <summary>
    /// Audio outputs are not listed; only sources and their configurations are served.
    /// </summary>
    public GetAudioOutputsResponse GetAudioOutputs(GetAudioOutputsRequest request)
    {
        throw new NotImplementedException("GetAudioOutputs");
    }

    #endregion

    #region NotImplemented

    /// <summary>
    /// Profiles are fixed and derived from channel configuration, so creating, changing and
    /// deleting profiles all throw below.
    /// </summary>
    public Profile CreateProfile(string name, string token)
    {
        throw new NotImplementedException("CreateProfile");
    }


    /// <summary>
    /// Each Add and Remove pair below throws, so profile composition cannot be changed; every
    /// profile keeps the configurations the generator gives it.
    /// </summary>
    public void AddVideoEncoderConfiguration(string profileToken, string configurationToken)
    {
        throw new NotImplementedException("AddVideoEncoderConfiguration");
    }

    public void RemoveVideoEncoderConfiguration(string profileToken)
    {
        throw new NotImplementedException("RemoveVideoEncoderConfiguration");
    }

    public void AddVideoSourceConfiguration(string profileToken, string configurationToken)
    {
        throw new NotImplementedException("AddVideoSourceConfiguration");
    }

    public void RemoveVideoSourceConfiguration(string profileToken)
    {
        throw new NotImplementedException("RemoveVideoSourceConfiguration");
    }
    
    public void AddAudioEncoderConfiguration(string profileToken, string configurationToken)
    {
        throw new NotImplementedException("AddAudioEncoderConfiguration");
    }

    public void RemoveAudioEncoderConfiguration(string profileToken)
    {
        throw new NotImplementedException("RemoveAudioEncoderConfiguration");
    }

    public void AddAudioSourceConfiguration(string profileToken, string configurationToken)
    {
        throw new NotImplementedException("AddAudioSourceConfiguration");
    }

    public void RemoveAudioSourceConfiguration(string profileToken)
    {
        throw new NotImplementedException("RemoveAudioSourceConfiguration");
    }

    /// <summary>
    /// PTZ, analytics, metadata and audio output/decoder configurations cannot be attached to or
    /// detached from a profile either.
    /// </summary>
    public void AddPTZConfiguration(string profileToken, string configurationToken)
    {
        throw new NotImplementedException("AddPTZConfiguration");
    }

    public void RemovePTZConfiguration(string profileToken)
    {
        throw new NotImplementedException("RemovePTZConfiguration");
    }

    public void AddVideoAnalyticsConfiguration(string profileToken, string configurationToken)
    {
        throw new NotImplementedException("AddVideoAnalyticsConfiguration");
    }

    public void RemoveVideoAnalyticsConfiguration(string profileToken)
    {
        throw new NotImplementedException("RemoveVideoAnalyticsConfiguration");
    }

    public void AddMetadataConfiguration(string profileToken, string configurationToken)
    {
        throw new NotImplementedException("AddMetadataConfiguration");
    }

    public void RemoveMetadataConfiguration(string profileToken)
    {
        throw new NotImplementedException("RemoveMetadataConfiguration");
    }

    public void AddAudioOutputConfiguration(string profileToken, string configurationToken)
    {
        throw new NotImplementedException("AddAudioOutputConfiguration");
    }

    public void RemoveAudioOutputConfiguration(string profileToken)
    {
        throw new NotImplementedException("RemoveAudioOutputConfiguration");
    }

    public void AddAudioDecoderConfiguration(string profileToken, string configurationToken)
    {
        throw new NotImplementedException("AddAudioDecoderConfiguration");
    }

    public void RemoveAudioDecoderConfiguration(string profileToken)
    {
        throw new NotImplementedException("RemoveAudioDecoderConfiguration");
    }

    /// <summary>
    /// Deleting throws as well, so GetProfiles always lists whatever the current channel
    /// configuration yields.
    /// </summary>
    public void DeleteProfile(string profileToken)
    {
        throw new NotImplementedException("DeleteProfile");
    }

    /// <summary>
    /// The plural configuration lists throw; configurations can only be fetched one at a time by
    /// token, and only for the four kinds served above.
    /// </summary>
    public GetVideoSourceConfigurationsResponse GetVideoSourceConfigurations(GetVideoSourceConfigurationsRequest request)
    {
        throw new NotImplementedException("GetVideoSourceConfigurations");
    }

    public GetVideoEncoderConfigurationsResponse GetVideoEncoderConfigurations(GetVideoEncoderConfigurationsRequest request)
    {
        throw new NotImplementedException("GetVideoEncoderConfigurations");
    }

    public GetAudioSourceConfigurationsResponse GetAudioSourceConfigurations(GetAudioSourceConfigurationsRequest request)
    {
        throw new NotImplementedException("GetAudioSourceConfigurations");
    }

    public GetAudioEncoderConfigurationsResponse GetAudioEncoderConfigurations(GetAudioEncoderConfigurationsRequest request)
    {
        throw new NotImplementedException("GetAudioEncoderConfigurations");
    }

    public GetVideoAnalyticsConfigurationsResponse GetVideoAnalyticsConfigurations(GetVideoAnalyticsConfigurationsRequest request)
    {
        throw new NotImplementedException("GetVideoAnalyticsConfigurations");
    }

    public GetMetadataConfigurationsResponse GetMetadataConfigurations(GetMetadataConfigurationsRequest request)
    {
        throw new NotImplementedException("GetMetadataConfigurations");
    }

    public GetAudioOutputConfigurationsResponse GetAudioOutputConfigurations(GetAudioOutputConfigurationsRequest request)
    {
        throw new NotImplementedException("GetAudioOutputConfigurations");
    }

    public GetAudioDecoderConfigurationsResponse GetAudioDecoderConfigurations(GetAudioDecoderConfigurationsRequest request)
    {
        throw new NotImplementedException("GetAudioDecoderConfigurations");
    }
    
    /// <summary>
    /// Fully qualified because this VideoAnalyticsConfiguration type comes from the AnalyticsDevice
    /// reference namespace, not the imported Media one.
    /// </summary>
    public Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.VideoAnalyticsConfiguration GetVideoAnalyticsConfiguration(string configurationToken)
    {
        throw new NotImplementedException("GetVideoAnalyticsConfiguration");
    }

    /// <summary>
    /// Only video and audio source and encoder configurations are resolvable by token; metadata,
    /// audio output and audio decoder lookups throw.
    /// </summary>
    public MetadataConfiguration GetMetadataConfiguration(string configurationToken)
    {
        throw new NotImplementedException("GetMetadataConfiguration");
    }

    public AudioOutputConfiguration GetAudioOutputConfiguration(string configurationToken)
    {
        throw new NotImplementedException("GetAudioOutputConfiguration");
    }

    public AudioDecoderConfiguration GetAudioDecoderConfiguration(string configurationToken)
    {
        throw new NotImplementedException("GetAudioDecoderConfiguration");
    }

    /// <summary>
    /// No compatibility queries are answered, so a client cannot find which configurations fit a
    /// profile except through the profile itself.
    /// </summary>
    public GetCompatibleVideoEncoderConfigurationsResponse GetCompatibleVideoEncoderConfigurations(GetCompatibleVideoEncoderConfigurationsRequest request)
    {
        throw new NotImplementedException("GetCompatibleVideoEncoderConfigurations");
    }

    public GetCompatibleVideoSourceConfigurationsResponse GetCompatibleVideoSourceConfigurations(GetCompatibleVideoSourceConfigurationsRequest request)
    {
        throw new NotImplementedException("GetCompatibleVideoSourceConfigurations");
    }

    public GetCompatibleAudioEncoderConfigurationsResponse GetCompatibleAudioEncoderConfigurations(GetCompatibleAudioEncoderConfigurationsRequest request)
    {
        throw new NotImplementedException("GetCompatibleAudioEncoderConfigurations");
    }

    public GetCompatibleAudioSourceConfigurationsResponse GetCompatibleAudioSourceConfigurations(GetCompatibleAudioSourceConfigurationsRequest request)
    {
        throw new NotImplementedException("GetCompatibleAudioSourceConfigurations");
    }

    public GetCompatibleVideoAnalyticsConfigurationsResponse GetCompatibleVideoAnalyticsConfigurations(GetCompatibleVideoAnalyticsConfigurationsRequest request)
    {
        throw new NotImplementedException("GetCompatibleVideoAnalyticsConfigurations");
    }

    public GetCompatibleMetadataConfigurationsResponse GetCompatibleMetadataConfigurations(GetCompatibleMetadataConfigurationsRequest request)
    {
        throw new NotImplementedException("GetCompatibleMetadataConfigurations");
    }

    public GetCompatibleAudioOutputConfigurationsResponse GetCompatibleAudioOutputConfigurations(GetCompatibleAudioOutputConfigurationsRequest request)
    {
        throw new NotImplementedException("GetCompatibleAudioOutputConfigurations");
    }

    public GetCompatibleAudioDecoderConfigurationsResponse GetCompatibleAudioDecoderConfigurations(GetCompatibleAudioDecoderConfigurationsRequest request)
    {
        throw new NotImplementedException("GetCompatibleAudioDecoderConfigurations");
    }

    /// <summary>
    /// Every Set operation throws, so configuration is read-only over this interface and the
    /// forcePersistence flag is never read.
    /// </summary>
    public void SetVideoSourceConfiguration(VideoSourceConfiguration configuration, bool forcePersistence)
    {
        throw new NotImplementedException("SetVideoSourceConfiguration");
    }

    public void SetVideoEncoderConfiguration(VideoEncoderConfiguration configuration, bool forcePersistence)
    {
        throw new NotImplementedException("SetVideoEncoderConfiguration");
    }

    public void SetAudioSourceConfiguration(AudioSourceConfiguration configuration, bool forcePersistence)
    {
        throw new NotImplementedException("SetAudioSourceConfiguration");
    }

    public void SetAudioEncoderConfiguration(AudioEncoderConfiguration configuration, bool forcePersistence)
    {
        throw new NotImplementedException("SetAudioEncoderConfiguration");
    }

    /// <summary>
    /// Fully qualified for the same reason as GetVideoAnalyticsConfiguration, to use the
    /// AnalyticsDevice type.
    /// </summary>
    public void SetVideoAnalyticsConfiguration(Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice.VideoAnalyticsConfiguration configuration, bool forcePersistence)
    {
        throw new NotImplementedException("SetVideoAnalyticsConfiguration");
    }

    public void SetMetadataConfiguration(MetadataConfiguration configuration, bool forcePersistence)
    {
        throw new NotImplementedException("SetMetadataConfiguration");
    }

    public void SetAudioOutputConfiguration(AudioOutputConfiguration configuration, bool forcePersistence)
    {
        throw new NotImplementedException("SetAudioOutputConfiguration");
    }

    public void SetAudioDecoderConfiguration(AudioDecoderConfiguration configuration, bool forcePersistence)
    {
        throw new NotImplementedException("SetAudioDecoderConfiguration");
    }

    /// <summary>
    /// No option ranges are published, so clients cannot discover valid values for any
    /// configuration.
    /// </summary>
    public VideoSourceConfigurationOptions GetVideoSourceConfigurationOptions(string configurationToken, string profileToken)
    {
        throw new NotImplementedException("GetVideoSourceConfigurationOptions");
    }

    public VideoEncoderConfigurationOptions GetVideoEncoderConfigurationOptions(string configurationToken, string profileToken)
    {
        throw new NotImplementedException("GetVideoEncoderConfigurationOptions");
    }

    public AudioSourceConfigurationOptions GetAudioSourceConfigurationOptions(string configurationToken, string profileToken)
    {
        throw new NotImplementedException("GetAudioSourceConfigurationOptions");
    }

    public AudioEncoderConfigurationOptions GetAudioEncoderConfigurationOptions(string configurationToken, string profileToken)
    {
        throw new NotImplementedException("GetAudioEncoderConfigurationOptions");
    }

    public MetadataConfigurationOptions GetMetadataConfigurationOptions(string configurationToken, string profileToken)
    {
        throw new NotImplementedException("GetMetadataConfigurationOptions");
    }

    public AudioOutputConfigurationOptions GetAudioOutputConfigurationOptions(string configurationToken, string profileToken)
    {
        throw new NotImplementedException("GetAudioOutputConfigurationOptions");
    }

    public AudioDecoderConfigurationOptions GetAudioDecoderConfigurationOptions(string configurationToken, string profileToken)
    {
        throw new NotImplementedException("GetAudioDecoderConfigurationOptions");
    }

    /// <summary>
    /// The guaranteed encoder instance count is not reported.
    /// </summary>
    public GetGuaranteedNumberOfVideoEncoderInstancesResponse GetGuaranteedNumberOfVideoEncoderInstances(GetGuaranteedNumberOfVideoEncoderInstancesRequest request)
    {
        throw new NotImplementedException("GetGuaranteedNumberOfVideoEncoderInstances");
    }

    /// <summary>
    /// Multicast start and stop throw, consistent with GetStreamUri rejecting RTPMulticast
    /// requests.
    /// </summary>
    public void StartMulticastStreaming(string profileToken)
    {
        throw new NotImplementedException("StartMulticastStreaming");
    }

    public void StopMulticastStreaming(string profileToken)
    {
        throw new NotImplementedException("StopMulticastStreaming");
    }

    /// <summary>
    /// Synchronization points cannot be requested over this interface.
    /// </summary>
    public void SetSynchronizationPoint(string profileToken)
    {
        throw new NotImplementedException("SetSynchronizationPoint");
    }

    /// <summary>
    /// Snapshot URIs are not provided; GetStreamUri is the only media address this service hands
    /// out.
    /// </summary>
    public MediaUri GetSnapshotUri(string profileToken)
    {
        throw new NotImplementedException("GetSnapshotUri");
    }

    /// <summary>
    /// Video source modes can be neither listed nor switched.
    /// </summary>
    public GetVideoSourceModesResponse GetVideoSourceModes(GetVideoSourceModesRequest request)
    {
        throw new NotImplementedException("GetVideoSourceModes");
    }

    public bool SetVideoSourceMode(string videoSourceToken, string videoSourceModeToken)
    {
        throw new NotImplementedException("SetVideoSourceMode");
    }

    /// <summary>
    /// On-screen display operations all throw: listing, reading, options, setting, creating and
    /// deleting.
    /// </summary>
    public GetOSDsResponse GetOSDs(GetOSDsRequest request)
    {
        throw new NotImplementedException("GetOSDs");
    }

    public GetOSDResponse GetOSD(GetOSDRequest request)
    {
        throw new NotImplementedException("GetOSD");
    }

    public GetOSDOptionsResponse GetOSDOptions(GetOSDOptionsRequest request)
    {
        throw new NotImplementedException("GetOSDOptions");
    }

    public SetOSDResponse SetOSD(SetOSDRequest request)
    {
        throw new NotImplementedException("SetOSD");
    }

    public CreateOSDResponse CreateOSD(CreateOSDRequest request)
    {
        throw new NotImplementedException("CreateOSD");
    }

    public DeleteOSDResponse DeleteOSD(DeleteOSDRequest request)
    {
        throw new NotImplementedException("DeleteOSD");
    }
    #endregion
}
