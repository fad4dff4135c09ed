/*
 * Builds the ONVIF view of the configured video channels. OnvifChannelProvider decides which
 * channels and stream formats the built-in RTSP server can distribute, and it forms their RTSP
 * URIs. StreamToken encodes a channel and a stream choice as a "<guid>_main" or "<guid>_alt"
 * string. OnvifProfileGenerator turns a channel definition plus a token into ONVIF media, receiver
 * and analytics objects. Each generated object reuses the token string as its own token, so the
 * profile, encoder, analytics input and receiver of one stream share one identifier. Stream
 * parameters come from StreamStatisticsUpdater, while formats, sound and analytics come from the
 * channel configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Gardalor;
using Gardalor.Config;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Util;
using Gardalor.RealTimeFrameProviding;
using Gardalor.ClientServer.Onvif.ServiceReferences.Media;
using Gardalor.ClientServer.Onvif.ServiceReferences.Receiver;
using Gardalor.ClientServer.Onvif.ServiceReferences.AnalyticsDevice;
using Resolution = Gardalor.IpDevices.Util.Resolution;


/// <summary>
/// Обертка для методов ONVIF сервера 
/// </summary>
class OnvifChannelProvider
{
	private readonly IChannelsConfigReader _channelsConfigReader;
	private readonly IRtChannelsProvider _rtChannelsProvider;
	/// <summary> Настройки внутреннего RTSP сервера </summary>
	private readonly RTSPServerSettings _rtspServerSettings;
	/// <summary> MD5-хэш пароля Onvif-сервера (первоначальный - в простом текстовом виде) </summary>
	private readonly string _onvifPasswordMd5HashString = null;


	public OnvifChannelProvider(IChannelsConfigReader channelsConfigReader, IRtChannelsProvider rtChannelsProvider,
		RTSPServerSettings rtspServerSettings, String plainOnvifPassword)
	{
		this._channelsConfigReader = channelsConfigReader;
		this._rtspServerSettings = rtspServerSettings;
		this._rtChannelsProvider = rtChannelsProvider;
		// The password is hashed once here, and GetStreamUri reuses the stored hash for every URI
		// it builds.
		this._onvifPasswordMd5HashString = MD5Helper.MD5HashWithCheckEmpty(plainOnvifPassword);
	}
	
	/// <summary> Возвращает список всех включенных каналов из конфигурации, 
	/// видеопотоки которых могут быть распространены с помощью Onvif-сервера </summary>
	public IEnumerable<SecChannel> GetOnvifCompatibleSecChannels() {
		IEnumerable<SecChannel> enabledSecChannels = GetEnabledSecChannels();

		// Filtering is lazy, so the configuration is read again each time the result is
		// enumerated.
		return enabledSecChannels.Where(IsChannelCompatibleWithOnvifServer);
	}

	/// <summary> Возвращает список всех включенных RT-каналов, 
	/// видеопотоки которых могут быть распространены с помощью Onvif-сервера </summary>
	public IEnumerable<RealTimeCameraChannel> GetOnvifCompatibleRtChannels() {
		// Compatibility is judged from each real-time channel's ChDef with the same rule used for
		// the configured channels.
		return _rtChannelsProvider.GetAllRealTimeCameraChannels()
			.Where(rtch => IsChannelCompatibleWithOnvifServer(rtch.ChDef));
	}

	/// <summary> Возвращает URI для получения видеопотока через RTSP </summary>
	public string GetStreamUri(string currentServerIp, StreamToken token) {
		// Both checks throw instead of returning null. GenerateReceiver calls this method, so
		// these exceptions propagate out of it.
		if (!_rtspServerSettings.IsEnabled)
			throw new InvalidOperationException("Cannot provide stream URI - RTSP Server disabled");

		if (!ChannelConfigExtensions.TryGetChannelDefinition(_channelsConfigReader, token.ChannelId, out SecChannel channelDefinition))
			throw new ArgumentException($"Cannot provide stream URI - channel for token '{token}' not found");

		string query = $"rtsp://{currentServerIp}:{_rtspServerSettings.Port}/rtsp" +
			$"?channelid={token.ChannelId}" +
			$"&login={"onvif"}" +
			$"&password={_onvifPasswordMd5HashString}";

		if (channelDefinition.IsSoundOn)
			query += "&sound=on";
		// Only the alternative stream adds a parameter; the main stream is selected by leaving it
		// out.
		if (token.StreamType == StreamTypes.Alternative)
			query += "&streamtype=alternative";

		return query;
	}

	/// <summary>
	/// Проверка, есть ли канал в списке видеоканалов, которые могут быть распространены Onvif сервером
	/// </summary>
	public bool IsChannelIdCompatible(Guid channelId) {
		var findChannelConfig = _channelsConfigReader.FindChannelConfig(channelId);
		// An unknown channel id is reported as incompatible rather than throwing.
		if (findChannelConfig == null) 
			return false;

		return IsChannelCompatibleWithOnvifServer(findChannelConfig.ChDef);
	}

	public bool IsVideoStreamFormatDistributionSupported(VideoStreamFormats videoStreamFormat) {
		// H264 is always distributable, while MJPEG is distributable only when the RTSP settings
		// enable it. Every other format is rejected.
		return  // MPEG4 (H.264) on priority
			videoStreamFormat == VideoStreamFormats.H264 ||
			// JPEG (MJPEG) is supported if IsMjpegEnabled flag is set
			(_rtspServerSettings.IsMjpegEnabled && videoStreamFormat == VideoStreamFormats.MJPEG);
	}

	/// <summary>
	/// Проверка совместимости канала конфигурации с Onvif сервером
	/// </summary>
	private bool IsChannelCompatibleWithOnvifServer(SecChannel channelDefinition) {
		// A supported main stream is enough on its own. Otherwise the alternative stream counts
		// only if the channel actually uses it and its format is supported. Example: main MJPEG
		// with MJPEG disabled, plus an H264 alternative stream that is in use, gives a compatible
		// channel.
		VideoStreamFormats mainStreamFormat = channelDefinition.MainStreamSettings.StreamFormat;
		if (IsVideoStreamFormatDistributionSupported(mainStreamFormat))
			return true;
		else {
			bool useAlternativeStream = channelDefinition.UseAlternativeStream;
			VideoStreamFormats alternativeStreamFormat = channelDefinition.AlternativeStreamSettings.StreamFormat;
			bool alternativeStreamSupported = IsVideoStreamFormatDistributionSupported(alternativeStreamFormat);

			if (useAlternativeStream && alternativeStreamSupported)
				return true;
		}

		return false;
	}

	private IEnumerable<SecChannel> GetEnabledSecChannels() {
		// Disabled channels are dropped here, so they never appear in the ONVIF listings or the
		// analytics counts built from them.
		return _channelsConfigReader.SecChannels.Where(x => !x.IsDisabled);
	}
}

/// <summary>
/// Токен для получения информации из Provider'ов
/// </summary>
class StreamToken
{
	public const string MainStreamName = "main";
	public const string AltStreamName = "alt";

	/// <summary>
	/// Both fields are set only in the constructor, so a token is immutable and safe to share
	/// between the generated objects.
	/// </summary>
	private readonly Guid _channelId;
	private readonly StreamTypes _streamType;

	public StreamToken(System.Guid channelId, StreamTypes streamType)
	{
		_channelId = channelId;
		_streamType = streamType;
	}

	/// <summary>ID канала для получения потока</summary>
	public Guid ChannelId
	{
		get { return _channelId; }
	}

	/// <summary>Тип потока (основной / дополнительный)</summary>
	public StreamTypes StreamType
	{
		get { return _streamType; }
	}

	/// <summary>
	/// Получить токен из строки
	/// </summary>
	public static StreamToken Parse(string str) {
		// Empty pieces are discarded, so doubled or trailing underscores collapse. A Guid printed
		// by ToString contains hyphens but no underscores, so "<guid>_alt" yields exactly two
		// parts. Any other number of parts throws ArgumentException.
		String[] splitted = str.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
		if (splitted.Length != 2)
			throw new ArgumentException(string.Format("Unexpected token format - {0}", str));

		String channelIdStr = splitted[0];
		var streamTypeStr = splitted[1];

		// Parse accepts only the exact strings that ToString produces, so a token round-trips
		// through its string form.
		if (!Guid.TryParse(channelIdStr, out Guid channelId))
			throw new ArgumentException(string.Format("Unexpected token channelId format - {0}", str));

		StreamTypes type = GetStreamTypeByString(streamTypeStr);

		return new StreamToken(channelId, type);
	}

	/// <summary>
	/// Получить строку из токена
	/// </summary>
	public override string ToString() {
		// Any stream type other than Alternative is written as "main".
		var strPostfix = _streamType == StreamTypes.Alternative ? AltStreamName : MainStreamName;
		return string.Format("{0}_{1}", ChannelId, strPostfix);
	}

	private static StreamTypes GetStreamTypeByString(string str) {
		// Matching is exact and case-sensitive, so "Main" or "ALT" throws.
		switch (str) {
			case MainStreamName:
				return StreamTypes.Main;
			case AltStreamName:
				return StreamTypes.Alternative;
			default:
				throw new ArgumentException(String.Format("Unexpected token stream type format - {0}", str));
		}
	}
}

/// <summary>
/// Обертка для создаваемых объектов
/// </summary>
class OnvifProfileGenerator
{
	private readonly StreamStatisticsUpdater _streamTypeResolver;
	private readonly OnvifChannelProvider _onvifServiceWrapper;

	public OnvifProfileGenerator(StreamStatisticsUpdater streamTypeResolver, OnvifChannelProvider onvifServiceWrapper)
	{
		_streamTypeResolver = streamTypeResolver;
		_onvifServiceWrapper = onvifServiceWrapper;
	}

	/// <summary>
	/// Создание описания профиля
	/// </summary>
	/// <param name="channelDefinition">Конфигурация канала</param>
	/// <param name="token">Токен ресивера</param>
	public Gardalor.ClientServer.Onvif.ServiceReferences.Media.Profile GenerateProfile(SecChannel channelDefinition, StreamToken token) {
		// The video source and the encoder are built from the same token, so both describe the
		// same stream (main or alternative).
		VideoSourceConfiguration videoSourceConfig = GenerateVideoSourceConfiguration(channelDefinition, token);
		VideoEncoderConfiguration videoEncoderConfig = GenerateVideoEncoderConfiguration(channelDefinition, token);

		var name = GenerateObjectName(channelDefinition.Name, token);

		// The profile token is the stream token string, so later lookups can use StreamToken.Parse
		// to recover the channel and stream from it.
		var profile = new Gardalor.ClientServer.Onvif.ServiceReferences.Media.Profile()
		{
			Name = name,
			token = token.ToString(),
			@fixed = true,
			VideoSourceConfiguration = videoSourceConfig,
			VideoEncoderConfiguration = videoEncoderConfig
		};

		// Audio configurations are attached only when sound is on for the channel; otherwise the
		// profile has none.
		if (channelDefinition.IsSoundOn) {
			AudioSourceConfiguration audioSourceConfig = GenerateAudioSourceConfiguration(channelDefinition, token);
			AudioEncoderConfiguration audioEncoderConfig = GenerateAudioEncoderConfiguration(channelDefinition, token);

			profile.AudioSourceConfiguration = audioSourceConfig;
			profile.AudioEncoderConfiguration = audioEncoderConfig;
		}

		return profile;
	}

	/// <summary>
	/// Создание конфигурации источника видео
	/// </summary>
	public VideoSourceConfiguration GenerateVideoSourceConfiguration(SecChannel channelDefinition, StreamToken token) {
		ChannelStreamTypes streamType = token.StreamType == StreamTypes.Alternative ? ChannelStreamTypes.Alternative
			: ChannelStreamTypes.Main;

		// Resolution comes from the stream statistics, not from the channel configuration.
		Resolution resolution = _streamTypeResolver.GetResolution(channelDefinition.Id, streamType);
		var imageSize = new IntRectangle()
		{
			height = resolution.Height,
			width = resolution.Width,
		};

		var name = GenerateObjectName(channelDefinition.Name, token);
		// SourceToken is the channel id, so the main and alternative configurations of one channel
		// point to the same video source.
		var videoSourceConfig = new VideoSourceConfiguration
		{
			Name = name,
			token = token.ToString(),
			SourceToken = channelDefinition.Id.ToString(),
			UseCount = 1,
			Bounds = imageSize
		};

		return videoSourceConfig;
	}

	/// <summary>
	/// Создание конфигурации кодировщика видео
	/// </summary>
	public VideoEncoderConfiguration GenerateVideoEncoderConfiguration(SecChannel channelDefinition, StreamToken token) {
		bool alternative = token.StreamType == StreamTypes.Alternative;

		// The token's stream type selects which statistics to read and which configured stream
		// format to use.
		ChannelStreamTypes streamType = alternative == true ? ChannelStreamTypes.Alternative : ChannelStreamTypes.Main;
		Resolution resolution = _streamTypeResolver.GetResolution(channelDefinition.Id, streamType);

		int videoMaxBitrate = _streamTypeResolver.GetBitrate(channelDefinition.Id, streamType);
		int gopLegth = _streamTypeResolver.GetGovLength(channelDefinition.Id, streamType);
		// GOP length is read for every stream, but it is used only when the encoding turns out to
		// be H264.
		int maximumFramesRate = _streamTypeResolver.GetFramerate(channelDefinition.Id, streamType);

		var videoResolution = new VideoResolution()
		{
			Width = resolution.Width,
			Height = resolution.Height
		};

		var videoRateControl = new VideoRateControl()
		{
			BitrateLimit = videoMaxBitrate,
			EncodingInterval = 1,
			FrameRateLimit = maximumFramesRate
		};

		// Quality is fixed. "PT0S" is an ISO 8601 duration of zero seconds.
		const int defaultQuality = 5;
		const String defaultSessionTimeout = "PT0S";

		var name = GenerateObjectName(channelDefinition.Name, token);
		VideoStreamFormats format = (alternative ? channelDefinition.AlternativeStreamSettings : channelDefinition.MainStreamSettings).StreamFormat;
		// MJPEG maps to JPEG and every other format is reported as H264. This is consistent with
		// the compatibility rule, which admits only those two formats.
		var encoding = format == VideoStreamFormats.MJPEG ? VideoEncoding.JPEG : VideoEncoding.H264;
		var config = new VideoEncoderConfiguration()
		{
			token = token.ToString(),
			Name = name,
			UseCount = 1,
			Resolution = videoResolution,
			Encoding = encoding,
			Quality = defaultQuality,
			RateControl = videoRateControl,
			SessionTimeout = defaultSessionTimeout
		};

		// H264 settings are attached only for H264 encoding, so a JPEG encoder carries no H264
		// block.
		if (encoding == VideoEncoding.H264) {
			var h264Settings = new H264Configuration()
			{
				GovLength = gopLegth
			};

			config.H264 = h264Settings;
		}

		return config;
	}

	/// <summary>
	/// Создание конфигурации источника аудио
	/// </summary>
	public AudioSourceConfiguration GenerateAudioSourceConfiguration(SecChannel channelDefinition, StreamToken token) {
		var name = GenerateObjectName(channelDefinition.Name, token);
		var audioSourceConfig = new AudioSourceConfiguration
		{
			Name = name,
			token = token.ToString(),
			SourceToken = channelDefinition.Id.ToString(),
			UseCount = 1
		};

		return audioSourceConfig;
	}

	/// <summary>
	/// Создание конфигурации кодировщика аудио
	/// </summary>
	public AudioEncoderConfiguration GenerateAudioEncoderConfiguration(SecChannel channelDefinition, StreamToken token) {
		const String defaultSessionTimeout = "PT0S";

		var name = GenerateObjectName(channelDefinition.Name, token);
		// Audio parameters are constant (G711, 8000 sample rate, bitrate 64) and do not depend on
		// the channel.
		AudioEncoderConfiguration config = new AudioEncoderConfiguration()
		{
			Name = name,
			token = token.ToString(),
			Encoding = AudioEncoding.G711,
			SampleRate = 8000,
			Bitrate = 64,
			UseCount = 1,
			SessionTimeout = defaultSessionTimeout
		};

		return config;
	}

	/// <summary>
	/// Создание входных данных "packet-аналитики"
	/// </summary>
	public AnalyticsEngineInput GenerateAnalyticsEngineInput(SecChannel channelDefinition, StreamToken token) {
		// The analytics input embeds a full video encoder configuration built for the same token.
		VideoEncoderConfiguration encoderConfiguration = GenerateVideoEncoderConfiguration(channelDefinition, token);

		var name = GenerateObjectName(channelDefinition.Name, token);
		var tokenStr = token.ToString();
		// SourceIdentification uses the bare channel name, while the input's Name carries the
		// "_main" or "_alt" suffix.
		var identification = new SourceIdentification()
		{
			Name = channelDefinition.Name,
			Token = new[] { tokenStr }
		};

		AnalyticsEngineInput input = new AnalyticsEngineInput()
		{
			token = tokenStr,               // Lets make encoder and input configuration tokens equal
			Name = name,
			UseCount = 1,
			VideoInput = encoderConfiguration,
			SourceIdentification = identification
		};

		return input;
	}

	/// <summary>
	/// Создание ресивера
	/// </summary>
	/// <param name="currentServerAddress">IP-адрес этого приложения</param>
	/// <param name="receiverToken">Токен ресивера</param>
	public Receiver GenerateReceiver(string currentServerAddress, StreamToken receiverToken) {
		// Any exception from GetStreamUri, for example when the RTSP server is disabled or the
		// channel is unknown, leaves this method without producing a receiver.
		String mediaUri = _onvifServiceWrapper.GetStreamUri(currentServerAddress, receiverToken);

		var transport = new Transport()
		{
			Protocol = TransportProtocol.RTSP
		};

		// The receiver auto-connects to the local RTSP URI using RTP unicast over RTSP.
		var streamSetup = new StreamSetup()
		{
			Stream = StreamType.RTPUnicast,
			Transport = transport
		};

		var conifguration = new ReceiverConfiguration()
		{
			MediaUri = mediaUri,
			Mode = ReceiverMode.AutoConnect,
			StreamSetup = streamSetup
		};

		var receiver = new Receiver()
		{
			Token = receiverToken.ToString(),
			Configuration = conifguration
		};

		return receiver;
	}

	/// <summary>
	/// Генерация объекта, описывающего источник данных "packet-аналитики"
	/// </summary>
	/// <param name="analyticId">Идентификатор автомата packet-аналитики</param>
	public AnalyticsEngineControl GenerateAnalyticsEngineControl(Guid analyticId) {
		// One token is produced per compatible, enabled channel that runs this analytic, using
		// that channel's AnalyseStreamType. If no channel qualifies, the array is empty and
		// UseCount is 0.
		var tokens = _onvifServiceWrapper.GetOnvifCompatibleSecChannels()
			.Where(channel => channel.IsAnalyticOnChannelEnabled(analyticId))
			.Select(channel => new StreamToken(channel.Id, channel.AnalyseStreamType).ToString()).ToArray();

		// The analytic id string serves as the control token, the engine token and the engine
		// configuration token.
		var engineToken = analyticId.ToString();
		var subscriptionName = $"{engineToken}_Subscription";

		var controlObject = new AnalyticsEngineControl()
		{
			token = engineToken,
			Name = "Engine_Control",
			UseCount = tokens.Length,
			EngineToken = engineToken,
			InputToken = tokens,
			EngineConfigToken = engineToken,
			ReceiverToken = tokens,
			Subscription = new Config() { Name = subscriptionName },
			Mode = ModeOfOperation.Active
		};

		return controlObject;
	}

	/// <summary>
	/// Генерация объекта, описывающего "packet-аналитику"
	/// </summary>
	/// <param name="analyticId">Идентификатор автомата packet-аналитики</param>
	public AnalyticsEngine GenerateAnalyticsEngine(Guid analyticId) {
		// Channels are counted with the same filter as in GenerateAnalyticsEngineControl, so both
		// UseCount values agree.
		Int32 channelsCount = _onvifServiceWrapper.GetOnvifCompatibleSecChannels()
			.Count(channel => channel.IsAnalyticOnChannelEnabled(analyticId));

		String name = "unknownAnalytics";
		// Name lookup order: simple analysers first, then complex ones, then the face detection
		// id. If none matches, the name stays "unknownAnalytics".
		if (AnalyticsRegistry.GetEventCatalog().AnalysersConfigAttributes.ContainsKey(analyticId))
			name = AnalyticsRegistry.GetEventCatalog().AnalysersConfigAttributes[analyticId].ShortName;
		else if (AnalyticsRegistry.GetEventCatalog().ComplexAnalysersConfigAttributes.ContainsKey(analyticId))
			name = AnalyticsRegistry.GetEventCatalog().ComplexAnalysersConfigAttributes[analyticId].ShortName;
		else if (analyticId == OnvifConstants.OnvifServiceId)
			name = Localization.Strings.Configurator.ChannelSettingsEditor.FaceDetection;

		// Input info and analytics configuration names are derived from this token. Example:
		// "<guid>_InputInfo".
		String token = analyticId.ToString();

		var infoConfiguration = new Config() { Name = $"{token}_InputInfo" };
		var analyticsEngineInputInfo = new AnalyticsEngineInputInfo() { InputInfo = infoConfiguration };

		var analyticsConfig = GenerateVideoAnalyticsConfiguration(token);

		var engineConfiguration = new EngineConfiguration()
		{
			VideoAnalyticsConfiguration = analyticsConfig,
			AnalyticsEngineInputInfo = analyticsEngineInputInfo
		};

		AnalyticsDeviceEngineConfiguration engine = new AnalyticsDeviceEngineConfiguration()
		{
			EngineConfiguration = new[] { engineConfiguration }
		};

		var analyticsEngineObject = new AnalyticsEngine()
		{
			token = token,
			Name = name,
			UseCount = channelsCount,
			AnalyticsEngineConfiguration = engine
		};

		return analyticsEngineObject;
	}

	/// <summary>
	/// Генерация видео-аналитики и packet-аналитики
	/// </summary>
	/// <param name="configurationToken">Токен конфигурации аналитики</param>
	public VideoAnalyticsConfiguration GenerateVideoAnalyticsConfiguration(string configurationToken) {
		// Example: token "<guid>" gives the name "<guid>_VideoAnalyticsConfig".
		var configObject = new VideoAnalyticsConfiguration()
		{
			token = configurationToken,
			Name = $"{configurationToken}_VideoAnalyticsConfig",
			UseCount = 1
		};

		return configObject;
	}

	/// <summary>
	/// Example: channel "Gate" with an alternative-stream token gives "Gate_alt".
	/// </summary>
	private static String GenerateObjectName(String channelName, StreamToken streamToken) {
		var streamType = (streamToken.StreamType == StreamTypes.Alternative) ?
			StreamToken.AltStreamName : StreamToken.MainStreamName;

		return channelName + "_" + streamType;
	}
}
