/*
 * Edits the video options of one stream of a camera channel's connection settings, either main or
 * alternative as chosen by Initialize, inside a dialog window. Initialize fills the resolution
 * list from the ONVIF encoder configurations when the device reported them, or else from the given
 * list. It then selects the rotation, deinterlacing and saved resolution, and splits the stream's
 * AdditionalParams query string into dedicated controls, leaving unrecognized pairs in a free text
 * box. Selection handlers write choices straight back to the settings object, while OkBtn_Click
 * rebuilds AdditionalParams from the controls and closes the window. UpdateProfiles fetches camera
 * profiles on a background task and moves the results onto the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Registration;
using Gardalor.IpDevices.Util;
using Gardalor.RealTimeFrameProviding;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.TabCameras.TabConnection
{
	public partial class StreamVideoOptions : UserControl
	{
		/// <summary>
		/// Query-string keys that InitRtspTransport and InitMediaPath take out of AdditionalParams
		/// and ApplyAdditionalParams writes back.
		/// </summary>
		private const string RtspTransportKey = "rtsptransport";
		private const string MediaPathKey = "mediapath";

		/// <summary>
		/// Keep-alive keys. RtspUseAnyKeepAliveKey is only read; on save it is replaced by the two
		/// separate flags.
		/// </summary>
		private const string UseRtspKeepAliveKey = "UseRtspKeepAlive";
		private const string UseRtcpKeepAliveKey = "UseRtcpKeepAlive";
		private const string RtspUseAnyKeepAliveKey = "RtspUseAnyKeepAlive";

		/// <summary>
		/// Holds the ONVIF resolutions in the same order as the labels that AddOnvifResolutions
		/// appends to _resolutionsList, so a combo index also indexes this list.
		/// </summary>
		private readonly List<OnvifVideoSourceResolution> _onvifVideoSourceResolutions = new List<OnvifVideoSourceResolution>();

    private readonly ObservableCollection<string> _profilesList = new ObservableCollection<string>();

		/// <summary>
		/// Parsed AdditionalParams. Each Init method removes the keys it shows in its own control,
		/// so whatever is left is what InitAdditionalParams puts in the free text box.
		/// </summary>
		private NameValueCollection _additionalParamsMap;

		private string _brand;

		/// <summary>
		/// These snapshots are taken on the background task in UpdateProfiles and read later in
		/// GetCapabilitiesCallback to restore the saved profile choice.
		/// </summary>
		private string _altStreamProfile = string.Empty;
		private string _mainStreamProfile = string.Empty;

		private IChannelConnectionSettings _channelConnectionSettings;
		private ObservableCollection<string> _resolutionsList = new ObservableCollection<string>();

		private ICameraServiceProvider _csp;
		private DeviceCapabilities _deviceCapabilities;

		private bool _isMainStream;

		private bool _isUsingCamProfileAltStream;
		private bool _isUsingCamProfileMainStream;

		/// <summary>
		/// Set by UpdateProfiles. GetCapabilitiesCallback reads this rather than _isMainStream to
		/// pick which saved profile to restore.
		/// </summary>
		private StreamTypes _streamType;

		private bool _canShowStreamRotationWarning;

		public StreamVideoOptions()
		{
			InitializeComponent();
		}

		public string AdditionalParams { get; private set; }

		/// <summary>
		/// Walks each encoder token's resolution list and skips sizes already taken from an earlier
		/// token. The rest are added largest area first. Example: token A has 1280x720 and
		/// 1920x1080, token B has 1280x720 and 640x480; the result is 1920x1080, 1280x720, 640x480.
		/// </summary>
		private void AddOnvifResolutions(OnvifVideoConfiguration config)
		{
			foreach (var tokenResolutions in config.VideoEncoderResolutionsMap.Values)
			{
				var keys = tokenResolutions.Where(resolution => _onvifVideoSourceResolutions.All(x => x.Wdith != resolution.Wdith || x.Height != resolution.Height)).Select(y => new { Res = y, Rating = y.Wdith * y.Height }).OrderByDescending(z => z.Rating);
				foreach (var key in keys)
				{
					_onvifVideoSourceResolutions.Add(key.Res);
					// Adds to _resolutionsList and _onvifVideoSourceResolutions together to keep
					// the two lists index-aligned.
					_resolutionsList.Add(ConvertResolutionToStringSpecial(key.Res.Wdith, key.Res.Height));
				}
			}
		}

		/// <summary>
		/// Builds the combo label, which is width and height followed by an integer aspect ratio in
		/// parentheses. InitResolutions finds the saved resolution by substring search in these
		/// labels, so the text must still begin with the size.
		/// </summary>
		private string ConvertResolutionToStringSpecial(int width, int height)
		{
			double aspectHor, aspectVert;
			MathHelper.ExpressRatioInIntegers((double)width / height, 100, out aspectHor, out aspectVert);
			return string.Format($"{width} x {height}      ({aspectHor}:{aspectVert})");
		}

		/// <summary>
		/// Must run before UpdateProfiles, whose capability check reads the fields set here. The
		/// order of the Init calls below matters: InitAdditionalParams comes last so it shows only
		/// the keys the earlier steps did not consume.
		/// </summary>
		internal void Initialize(IChannelConnectionSettings channelConnectionSettings, bool isMainStream,
			List<Resolution> resolutions, string brand)
		{
			_channelConnectionSettings = channelConnectionSettings;
			_isMainStream = isMainStream;
			_brand = brand;

			// The given list is sorted by ascending area. It is used when there are no ONVIF
			// capabilities, or when the current stream format has no matching encoder
			// configuration.
			_onvifVideoSourceResolutions.Clear();

			var tempRes = new ObservableCollection<string>();

			foreach (var resolution in resolutions.OrderBy(r => r.Width * r.Height))
			{
				tempRes.Add(ConvertResolutionToStringSpecial(resolution.Width, resolution.Height));
			}

			if (_channelConnectionSettings.OnvifSettings?.DeviceCaps == null)
			{
				_resolutionsList = tempRes;
			}
			else
			{
				// Formats other than H264, MPEG4 Part 2 and MJPEG leave the list as it already is.
				var subParams = isMainStream ? channelConnectionSettings.MainStreamSettings : channelConnectionSettings.AlternativeStreamSettings;
				if (subParams.StreamFormat == VideoStreamFormats.H264)
				{
					if (channelConnectionSettings.OnvifSettings.DeviceCaps.H264Configuration == null)
					{
						_resolutionsList = tempRes;
					}
					else
					{
						AddOnvifResolutions(_channelConnectionSettings.OnvifSettings.DeviceCaps.H264Configuration);
					}
				}
				else if (subParams.StreamFormat == VideoStreamFormats.MPEG4_Part2)
				{
					if (channelConnectionSettings.OnvifSettings.DeviceCaps.Mpeg4Configuration == null)
					{
						_resolutionsList = tempRes;
					}
					else
					{
						AddOnvifResolutions(_channelConnectionSettings.OnvifSettings.DeviceCaps.Mpeg4Configuration);
					}
				}
				else if (subParams.StreamFormat == VideoStreamFormats.MJPEG)
				{
					if (channelConnectionSettings.OnvifSettings.DeviceCaps.MjpegConfiguration == null)
					{
						_resolutionsList = tempRes;
					}
					else
					{
						AddOnvifResolutions(_channelConnectionSettings.OnvifSettings.DeviceCaps.MjpegConfiguration);
					}
				}
			}

			// A single channel's settings carry the channel itself; a group's have none.
			var channel = (channelConnectionSettings as ChannelConnectionSettings)?.SecChannel;
			DataContext = channel;

			InitResolutions();

			InitRotations();

			InitDeinterlacing();

			var additionalParams = isMainStream ? channelConnectionSettings.MainStreamSettings.AdditionalParams : channelConnectionSettings.AlternativeStreamSettings.AdditionalParams;
			if (!string.IsNullOrEmpty(additionalParams))
			{
				// ParseQueryString URL-decodes the values. An empty string leaves the map null,
				// and every Init step below then returns early.
				_additionalParamsMap = HttpUtility.ParseQueryString(additionalParams);
			}

			InitRtspTransport();
			InitMediaPath();

			InitKeepAliveSettings();

			InitAdditionalParams();
		}

		/// <summary>
		/// Index 0 is the localized automatic choice. Saving skips the key for index 0, so
		/// automatic is stored as no key at all.
		/// </summary>
		private void InitRtspTransport()
		{
			var autoSelecting = Strings.Configurator.ChannelSettingsEditor.DefaultRtspTransport;
			var transportModes = new[] { autoSelecting, "TCP", "HTTP", "UDP" };
			foreach (var mode in transportModes)
			{
				CbRtspTransport.Items.Add(mode);
			}

			CbRtspTransport.SelectedIndex = 0;

			if (_additionalParamsMap == null)
			{
				return;
			}

			// The value is matched in upper case, so "tcp" selects TCP at index 1. An unknown
			// value such as "SCTP" stays in the map and shows up in the free text box instead.
			var transport = _additionalParamsMap[RtspTransportKey]?.ToUpper();
			if (transport == null)
			{
				return;
			}

			var transportMode = Array.IndexOf(transportModes, transport);
			if (transportMode == -1)
			{
				return;
			}

			_additionalParamsMap.Remove(RtspTransportKey);
			CbRtspTransport.SelectedIndex = transportMode;
		}

		private void InitMediaPath()
		{
			if (_additionalParamsMap == null)
			{
				return;
			}

			var mediaPath = _additionalParamsMap[MediaPathKey];
			if (mediaPath == null)
			{
				return;
			}

			_additionalParamsMap.Remove(MediaPathKey);
			// Quotes are removed because ApplyAdditionalParams saves the path as mediapath="...".
			// Example: /a&b is saved as mediapath="/a%26b", decodes back to "/a&b" and trims to
			// /a&b.
			TbMediaPath.Text = mediaPath.Trim('"');
		}

		private void InitKeepAliveSettings()
		{
			if (_additionalParamsMap == null)
			{
				return;
			}

			// A key that is missing or not a valid boolean returns null. Such a key stays in the
			// map and appears in the free text.
			var rtspUseAnyKeepAlive = _additionalParamsMap[RtspUseAnyKeepAliveKey];
			var rtspKeepAlive = _additionalParamsMap[UseRtspKeepAliveKey];
			var rtcpKeepAlive = _additionalParamsMap[UseRtcpKeepAliveKey];

			var rtspUseAnyKeepAliveBool = GetKeepAliveStatus(rtspUseAnyKeepAlive);
			var rtspKeepAliveBool = GetKeepAliveStatus(rtspKeepAlive);
			var rtcpKeepAliveBool = GetKeepAliveStatus(rtcpKeepAlive);

			if (!rtspUseAnyKeepAliveBool.HasValue && !rtspKeepAliveBool.HasValue && !rtcpKeepAliveBool.HasValue)
			{
				return;
			}

			// Any valid keep-alive key turns on the keep-alive group.
			CbEnableKeepAliveSettings.IsChecked = true;

			// The combined flag is applied first so the specific flags below can override it.
			// Example: RtspUseAnyKeepAlive=true&UseRtcpKeepAlive=false checks RTSP and unchecks
			// RTCP.
			if (rtspUseAnyKeepAliveBool.HasValue)
			{
				CbRtspKeepAlive.IsChecked = rtspUseAnyKeepAliveBool;
				CbRtcpKeepAlive.IsChecked = rtspUseAnyKeepAliveBool;
				_additionalParamsMap.Remove(RtspUseAnyKeepAliveKey);
			}

			if (rtspKeepAliveBool.HasValue)
			{
				CbRtspKeepAlive.IsChecked = rtspKeepAliveBool;
				_additionalParamsMap.Remove(UseRtspKeepAliveKey);
			}

			if (rtcpKeepAliveBool.HasValue)
			{
				CbRtcpKeepAlive.IsChecked = rtcpKeepAliveBool;
				_additionalParamsMap.Remove(UseRtcpKeepAliveKey);
			}
		}

		private void InitAdditionalParams()
		{
			if (_additionalParamsMap == null)
			{
				return;
			}

			if (!_additionalParamsMap.HasKeys())
			{
				return;
			}

			// NameValueCollection.ToString on a ParseQueryString result gives back a URL-encoded
			// query string of only the remaining pairs.
			var additionalParams = _additionalParamsMap.ToString();
			tbAdditional.Text = additionalParams;
		}

		/// <summary>
		/// Parsing is case-insensitive, so "True" and "false" both work. A missing value and an
		/// unparseable value both give null.
		/// </summary>
		private bool? GetKeepAliveStatus(string stateStr)
		{
			bool? result = null;

			if (stateStr == null)
			{
				return null;
			}

			if (bool.TryParse(stateStr, out var value))
			{
				result = value;
			}

			return result;
		}

		private void InitResolutions()
		{
			cbResolution.ItemsSource = _resolutionsList;

			string resolutionName;
			// Without ONVIF settings the saved text from the stream settings is used. With them,
			// the saved ONVIF resolution is converted to a string.
			if (_channelConnectionSettings.OnvifSettings == null)
			{
				resolutionName = _isMainStream
					? _channelConnectionSettings.MainStreamSettings.VideoResolution
					: _channelConnectionSettings.AlternativeStreamSettings.VideoResolution;
			}
			else
			{
				if (_isMainStream)
				{
					resolutionName = _channelConnectionSettings.OnvifSettings.MainStreamResolution?.ToString();
				}
				else
				{
					resolutionName = _channelConnectionSettings.OnvifSettings.AlternativeStreamResolution?.ToString();
				}
			}

			// An empty list leaves the combo unselected and writes nothing back.
			if (_resolutionsList.Count <= 0)
			{
				return;
			}

			// The first label that contains the saved name wins. When there is no saved name,
			// nothing matches and the fallback below is used.
			var enteredFirstResInStringFormat = _resolutionsList.FirstOrDefault(x => resolutionName != null && x.IndexOf(resolutionName, StringComparison.Ordinal) != -1);

			if (enteredFirstResInStringFormat != null)
			{
				cbResolution.SelectedValue = enteredFirstResInStringFormat;
				return;
			}

			// Если сохраненного разрешения нет в списке, то устанавливаем первое в списке
			if (_isMainStream)
			{
				// This changes the settings object, so the fallback choice is saved even if the
				// user never touches the combo.
				_channelConnectionSettings.MainStreamSettings.VideoResolution = _resolutionsList[0];
			}
			else
			{
				_channelConnectionSettings.AlternativeStreamSettings.VideoResolution = _resolutionsList[0];
			}

			cbResolution.SelectedIndex = 0;
		}

		private void InitRotations()
		{
			// Each item's Tag holds the enum value, but the index is used as the mode here, in the
			// SelectedIndex assignment below and in cbRotateFrames_SelectionChanged. The items
			// must therefore follow the enum's declaration order, starting from zero.
			var arr = typeof(RotationModes).GetEnumValues();
			for (var i = 0; i < arr.Length; ++i)
			{
				var netType = arr.GetValue(i);

				var comboBoxItem = new ComboBoxItem();
				switch ((RotationModes)i)
				{
					case RotationModes.None:
						comboBoxItem.Content = Strings.Common.Config.SecChannel.RotationModeNone; break;
					case RotationModes.By90ClockwiseDegree:
						comboBoxItem.Content = Strings.Common.Config.SecChannel.RotationModeBy90ClockwiseDegree; break;
					case RotationModes.By90AntiClockwiseDegree:
						comboBoxItem.Content = Strings.Common.Config.SecChannel.RotationModeBy90AntiClockwiseDegree; break;
					case RotationModes.By180Degree:
						comboBoxItem.Content = Strings.Common.Config.SecChannel.RotationModeBy180Degree; break;
				}
				comboBoxItem.Tag = netType;
				cbRotateFrames.Items.Add(comboBoxItem);
			}

			if (_isMainStream)
			{
				cbRotateFrames.SelectedIndex = (int)_channelConnectionSettings.MainStreamRotationMode;
			}
			else
			{
				cbRotateFrames.SelectedIndex = (int)_channelConnectionSettings.AltStreamRotationMode;
			}
		}

		/// <summary>
		/// The checkbox is shown for only one brand, compared exactly and case-sensitively. For
		/// every other brand it is hidden and forced off.
		/// </summary>
		private void InitDeinterlacing()
		{
			if (_brand == "Pinetron")
			{
				cbDeinterlacing.Visibility = Visibility.Visible;
				return;
			}
			cbDeinterlacing.IsChecked = false;
			cbDeinterlacing.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// SupportedExtraParameters[0] describes the main stream and [1] the alternative stream. A
		/// null array, or one too short for the stream type, leaves the flags at zero, so every
		/// panel is hidden.
		/// </summary>
		public void UpdateBindings(MediaStream_RegInfo mediaStreamInfo, SubStreamParameters subParams)
		{
			if (mediaStreamInfo != null)
			{
				var deviceParameters = default(DeviceParameters);
				if (mediaStreamInfo.Capabilities.SupportedExtraParameters != null)
				{
					if (subParams.StreamType == StreamTypes.Main &&
						mediaStreamInfo.Capabilities.SupportedExtraParameters.Length > 0)
					{
						deviceParameters = mediaStreamInfo.Capabilities.SupportedExtraParameters[0];
					}
					else if (subParams.StreamType == StreamTypes.Alternative &&
							 mediaStreamInfo.Capabilities.SupportedExtraParameters.Length > 1)
					{
						deviceParameters = mediaStreamInfo.Capabilities.SupportedExtraParameters[1];
					}
				}


				// For each supported flag, the panel's checkbox and value control are bound
				// two-way to subParams. For each unsupported flag, the panel is hidden and
				// subParams is forced to use the camera's own setting.
				if ((DeviceParameters.Resolution & deviceParameters) != 0)
				{
					Binding binding = new Binding
					{
						Source = subParams,
						Mode = BindingMode.TwoWay,
						Path = new PropertyPath("IsUsingCamResolutionSetting")
					};
					cbIsUsingCamResolutionSetting.SetBinding(CheckBox.IsCheckedProperty, binding);
					pExtraParamResolution.Visibility = Visibility.Visible;
				}
				else
				{
					subParams.IsUsingCamResolutionSetting = true;
					pExtraParamResolution.Visibility = Visibility.Collapsed;
				}

				if ((DeviceParameters.FramesPerSecond & deviceParameters) != 0)
				{
					Binding binding = new Binding
					{
						Source = subParams,
						Mode = BindingMode.TwoWay,
						Path = new PropertyPath("IsUsingCamFrameRateSetting")
					};
					cbIsUsingCamFrameRateSetting.SetBinding(CheckBox.IsCheckedProperty, binding);
					binding = new Binding
					{
						Source = subParams,
						Mode = BindingMode.TwoWay,
						Path = new PropertyPath("LiveFrameRate")
					};
					tbFPS.SetBinding(TextBox.TextProperty, binding);
					pExtraParamFPS.Visibility = Visibility.Visible;
				}
				else
				{
					subParams.IsUsingCamFrameRateSetting = true;
					pExtraParamFPS.Visibility = Visibility.Collapsed;
				}

				if ((DeviceParameters.Compression & deviceParameters) != 0)
				{
					Binding binding = new Binding
					{
						Source = subParams,
						Mode = BindingMode.TwoWay,
						Path = new PropertyPath("IsUsingCamCompressionSetting")
					};
					cbIsUsingCamCompressionSetting.SetBinding(CheckBox.IsCheckedProperty, binding);
					binding = new Binding
					{
						Source = subParams,
						Mode = BindingMode.TwoWay,
						Path = new PropertyPath("CompressionLevel")
					};
					sliderCompression.SetBinding(RangeBase.ValueProperty, binding);
					pExtraParamCompression.Visibility = Visibility.Visible;
				}
				else
				{
					subParams.IsUsingCamCompressionSetting = true;
					pExtraParamCompression.Visibility = Visibility.Collapsed;
				}

				if ((DeviceParameters.Profile & deviceParameters) != 0)
				{
					Binding binding = new Binding
					{
						Source = subParams,
						Mode = BindingMode.TwoWay,
						Path = new PropertyPath("IsUsingCamProfileSetting")
					};
					cbIsUsingCamProfileSetting.SetBinding(CheckBox.IsCheckedProperty, binding);
					pExtraParamProfile.Visibility = Visibility.Visible;
				}
				else
				{
					subParams.IsUsingCamProfileSetting = true;
					pExtraParamProfile.Visibility = Visibility.Collapsed;
				}

				return;
			}
			// With no registration info every panel is hidden and subParams is left unchanged.
			pExtraParamResolution.Visibility = Visibility.Collapsed;
			pExtraParamFPS.Visibility = Visibility.Collapsed;
			pExtraParamCompression.Visibility = Visibility.Collapsed;
			pExtraParamProfile.Visibility = Visibility.Collapsed;
		}


		private void cbRotateFrames_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectedIndex is -1 when the selection is cleared. That case is ignored so that no
			// invalid mode is written.
			if (cbRotateFrames.SelectedIndex != -1)
			{
				if (_isMainStream)
				{
					_channelConnectionSettings.MainStreamRotationMode = (RotationModes)cbRotateFrames.SelectedIndex;
				}
				else
				{
					_channelConnectionSettings.AltStreamRotationMode = (RotationModes)cbRotateFrames.SelectedIndex;
				}

				_canShowStreamRotationWarning = true;
			}
		}

		private void cbProfile_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems != null && e.AddedItems.Count > 0)
			{
				var value = e.AddedItems[0] as string;
				if (_isMainStream)
				{
					_channelConnectionSettings.MainStreamSettings.Profile = value;
				}
				else
				{
					_channelConnectionSettings.AlternativeStreamSettings.Profile = value;
				}
			}
		}

		private void cbResolution_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems != null && e.AddedItems.Count > 0)
			{
				// The label string is assigned to the Resolution through a conversion defined on
				// that type.
				Resolution resolution = e.AddedItems[0] as string;
				if (_isMainStream)
				{
					_channelConnectionSettings.MainStreamSettings.VideoResolution = resolution;
				}
				else
				{
					_channelConnectionSettings.AlternativeStreamSettings.VideoResolution = resolution;
				}

				// The index check skips lookup when the list came from the plain resolution list,
				// because _onvifVideoSourceResolutions is then shorter or empty.
				if (_channelConnectionSettings.OnvifSettings != null && cbResolution.SelectedIndex < _onvifVideoSourceResolutions.Count)
				{
					var onvifRes = _onvifVideoSourceResolutions[cbResolution.SelectedIndex];
					var subParams = _isMainStream ? _channelConnectionSettings.MainStreamSettings : _channelConnectionSettings.AlternativeStreamSettings;
					string onvifToken = null;
					if (subParams.StreamFormat == VideoStreamFormats.H264)
					{
						if (_channelConnectionSettings.OnvifSettings.DeviceCaps.H264Configuration != null)
						{
							var onvifMainTokens = _channelConnectionSettings.OnvifSettings.DeviceCaps.H264Configuration.VideoEncoderResolutionsMap.Where(x =>
								x.Value.Any(y => y.Wdith == onvifRes.Wdith && y.Height == onvifRes.Height));
							// When several encoder tokens support the size, the main stream takes
							// the first and the alternative stream the last. Example: if tokens A
							// and B both list 1280x720, main gets A and alternative gets B. With
							// one token both streams share it.
							onvifToken = _isMainStream ? onvifMainTokens.First().Key : onvifMainTokens.Last().Key;
						}
					}
					else if (subParams.StreamFormat == VideoStreamFormats.MPEG4_Part2)
					{
						if (_channelConnectionSettings.OnvifSettings.DeviceCaps.Mpeg4Configuration != null)
						{
							var onvifMainTokens = _channelConnectionSettings.OnvifSettings.DeviceCaps.Mpeg4Configuration.VideoEncoderResolutionsMap.Where(x =>
								x.Value.Any(y => y.Wdith == onvifRes.Wdith && y.Height == onvifRes.Height));
							onvifToken = _isMainStream ? onvifMainTokens.First().Key : onvifMainTokens.Last().Key;
						}
					}
					else if (subParams.StreamFormat == VideoStreamFormats.MJPEG)
					{
						if (_channelConnectionSettings.OnvifSettings.DeviceCaps.MjpegConfiguration != null)
						{
							var onvifMainTokens = _channelConnectionSettings.OnvifSettings.DeviceCaps.MjpegConfiguration.VideoEncoderResolutionsMap.Where(x =>
								x.Value.Any(y => y.Wdith == onvifRes.Wdith && y.Height == onvifRes.Height));
							onvifToken = _isMainStream ? onvifMainTokens.First().Key : onvifMainTokens.Last().Key;
						}
					}

					// The ONVIF resolution and token are stored only when a token was found, so
					// other formats keep their previous ONVIF choice.
					if (!string.IsNullOrEmpty(onvifToken))
					{
						if (_isMainStream)
						{
							_channelConnectionSettings.OnvifSettings.MainStreamResolution = onvifRes;
							_channelConnectionSettings.OnvifSettings.MainStreamResolutionToken = onvifToken;
						}
						else
						{
							_channelConnectionSettings.OnvifSettings.AlternativeStreamResolution = onvifRes;
							_channelConnectionSettings.OnvifSettings.AlternativeStreamResolutionToken = onvifToken;
						}
					}
				}
			}
		}

		private void OkBtn_Click(object sender, RoutedEventArgs e)
		{
			ApplyAdditionalParams();
			CloseWindow();
		}

		/// <summary>
		/// Rebuilds the string that Initialize split: free text first, then media path, transport
		/// and keep-alive. Example: "a=1", path cam, TCP and keep-alive with only RTSP checked
		/// gives
		/// a=1&amp;mediapath="/cam"&amp;rtsptransport=TCP&amp;UseRtspKeepAlive=True&amp;UseRtcpKeepAlive=False.
		/// </summary>
		private void ApplyAdditionalParams()
		{
			var additionalParamsCollection = new List<string>();

			var basicParams = tbAdditional.Text.Trim();
			if (!string.IsNullOrEmpty(basicParams))
			{
				additionalParamsCollection.Add(basicParams);
			}

			var mediaPath = TbMediaPath.Text.Trim();
			if (!string.IsNullOrEmpty(mediaPath))
			{
				if (!mediaPath.StartsWith("/"))
				{
					mediaPath = $"/{mediaPath}";
				}

				// Only %, & and + are escaped, the characters that would break the later URL
				// decode or split the pair. The % must be replaced first so the escapes added
				// after it are not escaped again.
				additionalParamsCollection.Add($"{MediaPathKey}=\"{mediaPath.Replace("%", "%25").Replace("&", "%26").Replace("+", "%2B")}\"");
			}

			if (CbRtspTransport.SelectedIndex != 0)
			{
				var rtspTransport = (string)CbRtspTransport.SelectedItem;
				additionalParamsCollection.Add("rtsptransport=" + rtspTransport);
			}

			if (CbEnableKeepAliveSettings.IsChecked == true)
			{
				var rtspKeepAlive = CbRtspKeepAlive.IsChecked == true;
				// Both flags are always written together when the group is on, so a loaded
				// RtspUseAnyKeepAlive key is saved as the two separate keys.
				additionalParamsCollection.Add("UseRtspKeepAlive=" + rtspKeepAlive);

				var rtcpKeepAlive = CbRtcpKeepAlive.IsChecked == true;
				additionalParamsCollection.Add("UseRtcpKeepAlive=" + rtcpKeepAlive);
			}

			var additionalParamsString = string.Join("&", additionalParamsCollection);

			if (_isMainStream)
			{
				_channelConnectionSettings.MainStreamSettings.AdditionalParams = additionalParamsString;
			}
			else
			{
				_channelConnectionSettings.AlternativeStreamSettings.AdditionalParams = additionalParamsString;
			}
		}

		/// <summary>
		/// Setting DialogResult requires that the window was opened with ShowDialog. Without a
		/// Window ancestor nothing is closed.
		/// </summary>
		private void CloseWindow()
		{
			var parent = GUIcommon.FindAncestor<Window>(this);
			if (parent != null)
			{
				parent.DialogResult = true;
				parent.Close();
			}
		}

		/// <summary>
		/// Shows a single localized placeholder profile and locks the camera-profile checkbox to
		/// checked. It is queued on the control's dispatcher because the callers run on background
		/// threads.
		/// </summary>
		private void SetDefaultProfile()
		{
			var defaultProfile = new[] { Strings.Configurator.StreamVideoOptions.Profile };
			cbProfile.Dispatcher.BeginInvoke(new Action<string[]>(profile =>
			{
				cbProfile.ItemsSource = defaultProfile;
				cbProfile.SelectedIndex = 0;
				if (cbIsUsingCamProfileSetting.IsChecked == false)
				{
					cbIsUsingCamProfileSetting.IsChecked = true;
				}

				cbIsUsingCamProfileSetting.IsEnabled = false;
			}), SDKCommon.DefaultPluginDispatcherPriority, defaultProfile);
		}


		/// <summary>
		/// Returns without any change when the device type cannot report capabilities. Otherwise
		/// the placeholder is shown until GetCapabilitiesCallback replaces it.
		/// </summary>
		internal void UpdateProfiles(IChannelConnectionSettings channelConnectionSettings, StreamTypes streamType)
		{
			// Devices that cannot answer the capabilities request (where the profiles come from) return
			// here, leaving the profile combo untouched.
			if (!CameraServiceFactory.GetInstance().DevTypes[_channelConnectionSettings.ChannelGeneralSettings.DevTypeId].Capabilities
				.HasFlag(DevType_Capabilities.GettingCapabilitiesSupports))
			{
				return;
			}

			_streamType = streamType;
			_csp = CameraServiceFactory.GetInstance().DevTypes[channelConnectionSettings.ChannelGeneralSettings.DevTypeId]
				.GetCameraService(channelConnectionSettings.ExtractConnectionParameters(),
					channelConnectionSettings.ExtractSubStreamParameters());
			Task.Factory.StartNew(() =>
			{
				try
				{
					// The saved profiles and flags are read before the request, so the callback
					// can restore them once the UI list has been rebuilt.
					_mainStreamProfile = channelConnectionSettings.MainStreamSettings.Profile;
					_altStreamProfile = channelConnectionSettings.AlternativeStreamSettings.Profile;
					_isUsingCamProfileMainStream = channelConnectionSettings.MainStreamSettings.IsUsingCamProfileSetting;
					_isUsingCamProfileAltStream = channelConnectionSettings.AlternativeStreamSettings.IsUsingCamProfileSetting;
					SetDefaultProfile();
					_csp.BeginGetCapabilities(GetCapabilitiesCallback, null);
				}
				catch (Exception e)
				{
					e.ProcessException("{1B2A0472-CCB7-4B89-A3A3-DCED1B2D82D6}");
				}
			});
		}

		/// <summary>
		/// Runs on the thread that completes the request. If EndGetCapabilities fails, the
		/// capabilities become null and the placeholder path is taken.
		/// </summary>
		private void GetCapabilitiesCallback(IAsyncResult asyncResult)
		{
			try
			{
				_deviceCapabilities = _csp.EndGetCapabilities(asyncResult);
			}
			catch (Exception e)
			{
				_deviceCapabilities = null;
				e.ProcessException("{B1A7A926-522C-4AF3-8A01-F1E73328EB63}");
			}

			if (_deviceCapabilities != null)
			{
				// All control changes are queued on the dispatcher. Device profiles enable the
				// checkbox. The saved profile and its flag are restored if the device still lists
				// that profile; otherwise the first profile is selected.
				cbProfile.Dispatcher.BeginInvoke(new Action<ObservableCollection<string>>(plist =>
				{
					_profilesList.Clear();
					if (_deviceCapabilities.CamerasProfiles != null)
					{
						foreach (var profile in _deviceCapabilities.CamerasProfiles)
						{
							_profilesList.Add(profile);
						}

						cbIsUsingCamProfileSetting.IsEnabled = true;

						var tempProfile = _streamType == StreamTypes.Main ? _mainStreamProfile : _altStreamProfile;
						var isUsingCamProf = _streamType == StreamTypes.Main ? _isUsingCamProfileMainStream : _isUsingCamProfileAltStream;
						cbProfile.ItemsSource = _profilesList;
						if (!string.IsNullOrEmpty(tempProfile) || tempProfile != Strings.Configurator.StreamVideoOptions.Profile)
						{
							if (_profilesList.IndexOf(tempProfile) != -1)
							{
								cbProfile.SelectedIndex = _profilesList.IndexOf(tempProfile);
								cbIsUsingCamProfileSetting.IsChecked = isUsingCamProf;
								return;
							}
						}

						cbProfile.SelectedIndex = 0;
						return;
					}

					// When the device returns capabilities but no profile list, the same
					// placeholder-and-locked state as SetDefaultProfile is set up directly.
					_profilesList.Add(Strings.Configurator.StreamVideoOptions.Profile);
					cbProfile.ItemsSource = _profilesList;
					cbProfile.SelectedIndex = 0;

					if (cbIsUsingCamProfileSetting.IsChecked == false)
					{
						cbIsUsingCamProfileSetting.IsChecked = true;
					}

					cbIsUsingCamProfileSetting.IsEnabled = false;
				}), SDKCommon.DefaultPluginDispatcherPriority, _profilesList);
			}
			else
			{
				SetDefaultProfile();
			}
		}
	}
}
