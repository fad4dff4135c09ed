/*
 * Bundles everything needed to open a connection to a camera or channel: its address, credentials,
 * channel number, device type, feature flags, external ports and multicast options. The three
 * constructors chain into the eleven-flag one. The short overload fills every optional flag with
 * false, passes an empty port dictionary and passes null for panoramic mode, washer parameters and
 * device information. The longest overload first runs the main constructor and then sets the
 * multicast fields and PushDeviceChannel. Most values are readonly, while Login, Password and the
 * two SDVideo flags can still be changed after construction.
 */
using System;
using System.Collections.Generic;
using Gardalor.IpDevices.NetworkPorts;

namespace Gardalor.RealTimeFrameProviding
{
	public class ConnectionParameters
	{
		#region private fields

		private readonly Guid id; //id канала или камеры
		/// <summary>
		/// Every constructor reaches the main one, which overwrites this initializer with the ip
		/// argument, even when ip is null.
		/// </summary>
		private readonly string address = "127.0.0.1";
		private readonly bool isSoundOn;
		private readonly bool isTransmitSoundOn;

		/// <summary>The connection of a device by its address and credentials only (e.g. to change its IP address).</summary>
		public ConnectionParameters(Guid id, string ip, int channelNum, Guid devTypeId, bool isMultiChannelServer,
			bool isNarrow, bool isSoundOn, bool isTransmitSoundOn, string login, string password)
			: this(id, ip, channelNum, devTypeId, isMultiChannelServer, isNarrow, isSoundOn, isTransmitSoundOn, login, password,
				false, false, false, false, new Dictionary<int, ExternalNetworkPortInfo>(), null, null, null, false, false, false)
		{
		}

		/// <summary>
		/// Every other overload ends up here. Objects built only through this constructor keep
		/// isMulticast and isUnicastSuppressed false, multicastGroup empty and PushDeviceChannel
		/// false.
		/// </summary>
		public ConnectionParameters(Guid id, string ip, int channelNum, Guid devTypeId,
			bool isMultiChannelServer, bool isNarrow, bool isSoundOn, bool isTransmitSoundOn,
			string login, string password, bool isCamMDEnabled, bool isPTZ, bool isIOProcessingOn,
			bool isUseHttpProxyServer,
			Dictionary<int, ExternalNetworkPortInfo> externalNetworkPorts,
			PanoramicMode panoramicMode,
			WasherParameters washerParameters,
			Dictionary<string, string> externalDeviceinformation,
			bool sdVideoCorrectionEnabled,
			bool sdVideoStabilizationEnabled, 
			bool isIpv6Enabled)
		{
			this.id = id;
			address = ip;
			this.channelNum = channelNum;
			this.devTypeId = devTypeId;
			this.isMultiChannelServer = isMultiChannelServer;
			this.isNarrow = isNarrow;
			this.isSoundOn = isSoundOn;
			this.isTransmitSoundOn = isTransmitSoundOn;
			// A null login or password is stored as an empty string, so Login and Password never
			// read null right after construction. The property setters do not repeat this
			// substitution.
			this.login = login ?? string.Empty;
			this.password = password ?? string.Empty;
			this.isCamMDEnabled = isCamMDEnabled;
			this.isPTZ = isPTZ;
			this.isIOProcessingOn = isIOProcessingOn;
			this.isUseHttpProxyServer = isUseHttpProxyServer;
			// The port dictionary is handed to ExternalNetworkPortStorage rather than kept
			// directly. The short overload always passes a fresh empty dictionary here.
			ExternalNetworkPortStorage = new ExternalNetworkPortStorage(externalNetworkPorts);
			this.panoramicMode = panoramicMode;
			this._isIpv6Enabled = isIpv6Enabled;
			SDVideoCorrectionEnabled = sdVideoCorrectionEnabled;
			SDVideoStabilizationEnabled = sdVideoStabilizationEnabled;
			_washerParameters = washerParameters;
			// The dictionary is stored as given, so the short overload leaves
			// ExternalDeviceinformation null.
			ExternalDeviceinformation = externalDeviceinformation;
		}

		/// <summary>
		/// The main constructor runs first, so the four assignments below are applied on top of its
		/// state. Passing null for multicastGroup replaces the empty-string initializer with null.
		/// </summary>
		public ConnectionParameters(Guid id, string ip, int channelNum, Guid devTypeId, bool isMultiChannelServer,
			bool isNarrow, bool isSoundOn, bool isTransmitSoundOn, string login, string password,
			bool isCamMDEnabled, bool isPTZ, bool isIOProcessingOn, bool isUseHttpProxyServer,
			Dictionary<int, ExternalNetworkPortInfo> externalNetworkPorts, PanoramicMode panoramicMode,
			WasherParameters washerParameters, Dictionary<string, string> externalDeviceinformation,
			bool isMulticast, bool isUnicastSuppressed, string multicastGroup, bool sdVideoCorrectionEnabled,
			bool sdVideoStabilizationEnabled,
			bool isIpv6Enabled, bool pushDeviceChannel)
			: this(id, ip, channelNum, devTypeId, isMultiChannelServer, isNarrow, isSoundOn, isTransmitSoundOn,
				   login, password, isCamMDEnabled, isPTZ, isIOProcessingOn, isUseHttpProxyServer, externalNetworkPorts,
				   panoramicMode, washerParameters, externalDeviceinformation, sdVideoCorrectionEnabled, sdVideoStabilizationEnabled, isIpv6Enabled)
		{
			this.isMulticast = isMulticast;
			this.isUnicastSuppressed = isUnicastSuppressed;
			this.multicastGroup = multicastGroup;
			PushDeviceChannel = pushDeviceChannel;
		}

		private readonly bool isMultiChannelServer;
		private readonly int channelNum; //вообще, номер канала может быть больше 255. Но пока он однобайтный
		//1-й байт в запросе

		private bool isNarrow;//признак того, что камера узкоугольная. Это нужно, чтобы по ним кодировать интерполяцию

		/// <summary>
		/// Нужно установить данный флаг для включения ipv6 в коннекте и для чтения PTZ 
		/// </summary>
		private readonly bool _isIpv6Enabled;

		private string login;
		private string password;

		private readonly Guid devTypeId = Guid.Empty;

		private readonly bool isCamMDEnabled = false;

		private readonly bool isPTZ = false;

		private readonly bool isIOProcessingOn = false;

		private readonly PanoramicMode panoramicMode;

		/// <summary>
		/// Требуется соединение через прокси сервер и чтение потока в HTTP пакетах.
		/// </summary>
		private bool isUseHttpProxyServer;
		
		private bool isMulticast;
		private bool isUnicastSuppressed;
		/// <summary>
		/// This empty default survives only when the object is built through one of the two shorter
		/// constructors.
		/// </summary>
		private string multicastGroup = string.Empty;

		/// <summary>
		/// Параметры фоновой омывайки видео.
		/// </summary>
		private readonly WasherParameters _washerParameters;

		#endregion

		public Guid Id { get { return id; } }

		public string Address { get { return address; } }

		public bool IsSoundOn { get { return isSoundOn; } }

		public bool IsTransmitSoundOn { get { return isTransmitSoundOn; } }

		public bool IsMultiChannelServer { get { return isMultiChannelServer; } }

		public int ChannelNum { get { return channelNum; } }

		public bool IsNarrow { get { return isNarrow; } }

		// Флаг поддержки ipv6
		public bool IsIpv6Enabled
		{
			get
			{
				return _isIpv6Enabled;
			}
		}

		/// <summary>
		/// Unlike the constructor, this setter stores null as given.
		/// </summary>
		public string Login { get { return login; } set { login = value; } }

		public string Password { get { return password; } set { password = value; } }

		public Guid DevTypeId { get { return devTypeId; } }

		public bool IsCamMDEnabled { get { return isCamMDEnabled; } }

		public bool IsPTZ { get { return isPTZ; } }

		public bool IsIOProcessingOn { get { return isIOProcessingOn; } }

		public PanoramicMode PanoramicMode
		{
			get { return panoramicMode; }
		}

		/// <summary>
		/// Признак того, что требуется использовать прокси сервер
		/// и в HTTP пакетах передавать поток данных.
		/// </summary>
		public bool IsUseHttpProxyServer { get { return isUseHttpProxyServer; } }
	
		/// <summary>
		/// Assigned only in the constructor, and the private setter keeps it that way.
		/// </summary>
		public ExternalNetworkPortStorage ExternalNetworkPortStorage { get; private set; }
		public Dictionary<string, string> ExternalDeviceinformation { get; private set; }

		public WasherParameters WasherParameters { get { return _washerParameters; } }

		/// <summary>
		/// These two flags have public setters and can change after construction, while the other
		/// feature flags are fixed once the object is built.
		/// </summary>
		public bool SDVideoStabilizationEnabled { get; set; }

		public bool SDVideoCorrectionEnabled { get; set; }

		public bool IsMulticast { get { return isMulticast; } }
		public bool IsUnicastSuppressed { get { return isUnicastSuppressed; } }
		public string MulticastGroup { get { return multicastGroup; } }

		/// <summary>
		/// Флаг о том, что следует читать видеоканал через видеопоток, а не через DVR!
		/// </summary>
		public bool PushDeviceChannel { get; private set; }
	}
}
