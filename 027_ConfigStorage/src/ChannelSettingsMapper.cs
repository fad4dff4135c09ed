/*
 * Converts a stored channel record to and from its REST connection-settings form, checking
 * requested values against what the device model supports. Reading copies each channel field into
 * a new REST object. Writing has two passes: the first copies only the fields the request carries,
 * and the second looks up the model's capabilities by the model id just stored. That second pass
 * throws a RestParsingException when a request turns on a feature the model lacks, and silently
 * clears or replaces stored values the model cannot use. A throw in the second pass leaves the
 * first pass's values already applied to the channel object passed in.
 */
using System.Linq;
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using ConfigStorage.Rest.Objects.Channels;

internal class ChannelSettingsMapper
{
	/// <summary>
	/// Capability source queried by model id for brand, features, stream formats and external
	/// ports.
	/// </summary>
	private readonly DeviceCapabilities _supportChecker;

	public ChannelSettingsMapper(DeviceCapabilities supportChecker)
	{
		_supportChecker = supportChecker;
	}

	/// <summary>
	/// Builds a new REST object on each call. Each external port map entry becomes one list item,
	/// with its key as DefaultPortValue. Direct connection is reported as the inverse of the proxy
	/// flag.
	/// </summary>
	public RestConnectionSettings ToRestConnectionSettings(SecChannel secChannel)
	{
		return new RestConnectionSettings()
		{
			Hostname = secChannel.Ip,
			Login = secChannel.Login,
			Password = secChannel.Password,
			ModelId = secChannel.DevTypeId,
			AltVideoStreamEnabled = secChannel.UseAlternativeStream,
			MainVideoStreamFormat = secChannel.MainStreamSettings.StreamFormat,
			AltVideoStreamFormat = secChannel.AlternativeStreamSettings.StreamFormat,
			SoundReceivingEnabled = secChannel.IsSoundOn,
			PtzEnabled = secChannel.IsPTZ,
			Ipv6Enabled = secChannel.IsIpv6Enabled,
			MultiChannelServerEnabled = secChannel.IsMultiChannelServer,
			MultiChannelServerChannelNum = secChannel.ChannelNum,
			IoProcessingEnabled = secChannel.IsIOProcessingOn,
			SoundTransmittingEnabled = secChannel.IsTransmitSoundOn,
			ExternalNetworkPorts = secChannel.ExternalNetworkPorts.Select((x) => new RestExternalNetworkPortInfo { DefaultPortValue = x.Key, PortValue = x.Value.PortValue, IsExternallyDefined = x.Value.IsExternallyDefined }).ToList(),
			SoundVolume = secChannel.SoundVolume,
			MainVideoAdditionalParams = secChannel.MainStreamSettings.AdditionalParams,
			AltVideoAdditionalParams = secChannel.AlternativeStreamSettings.AdditionalParams,
			MainStreamRotationMode = secChannel.MainStreamRotationMode,
			AltStreamRotationMode = secChannel.AltStreamRotationMode,
			DirectNetworkConnectionToCameraEnabled = !secChannel.IsProxyEnabled,
			GpuClientVideoDecodingEnabled = secChannel.IsUseDXVA,
			AlternativeVideoDecoderEnabled = secChannel.IsUseAlternativeDecoder
		};
	}

	/// <summary>
	/// The order is required: the checks read the DevTypeId and other values that
	/// ModifyFieldsValues has just written.
	/// </summary>
	public void ModifySecChannel(SecChannel secChannel, RestConnectionSettings setings)
	{
		ModifyFieldsValues(secChannel, setings);
		CheckFieldsValues(secChannel, setings);
	}

	/// <summary>
	/// Partial update: a null reference or an unset nullable leaves the stored value as it is.
	/// ModelId is the exception and must be present and non-empty on every call.
	/// </summary>
	private void ModifyFieldsValues(SecChannel secChannel, RestConnectionSettings setings)
	{
		var hostname = setings.Hostname;
		if (hostname != null)
		{
			// A null hostname keeps the current address, but a supplied blank value such as " " is
			// rejected.
			if (string.IsNullOrWhiteSpace(hostname))
			{
				throw new RestParsingException(string.Format("value of {0} is empty", "hostname"));
			}

			secChannel.Ip = hostname;
		}

		if (setings.Login != null)
		{
			secChannel.Login = setings.Login;
		}

		if (setings.Password != null)
		{
			secChannel.Password = setings.Password;
		}

		var modelId = setings.ModelId;
		// An empty Guid is rejected before it can overwrite the stored model id.
		if (modelId == System.Guid.Empty)
		{
			throw new RestParsingException(string.Format("value of {0} is empty", "modelId"));
		}

		secChannel.DevTypeId = modelId;

		if (setings.MainVideoStreamFormat.HasValue)
		{
			secChannel.MainStreamSettings.StreamFormat = setings.MainVideoStreamFormat.Value;
		}

		if (setings.AltVideoStreamEnabled.HasValue)
		{
			secChannel.UseAlternativeStream = setings.AltVideoStreamEnabled.Value;
		}

		if (setings.AltVideoStreamFormat.HasValue)
		{
			secChannel.AlternativeStreamSettings.StreamFormat = setings.AltVideoStreamFormat.Value;
		}

		if (setings.SoundReceivingEnabled.HasValue)
		{
			secChannel.IsSoundOn = setings.SoundReceivingEnabled.Value;
		}

		if (setings.PtzEnabled.HasValue)
		{
			secChannel.IsPTZ = setings.PtzEnabled.Value;
		}

		if (setings.Ipv6Enabled.HasValue)
		{
			secChannel.IsIpv6Enabled = setings.Ipv6Enabled.Value;
		}

		if (setings.MultiChannelServerEnabled.HasValue)
		{
			secChannel.IsMultiChannelServer = setings.MultiChannelServerEnabled.Value;
		}

		if (setings.MultiChannelServerChannelNum.HasValue)
		{
			secChannel.ChannelNum = setings.MultiChannelServerChannelNum.Value;
		}

		if (setings.IoProcessingEnabled.HasValue)
		{
			secChannel.IsIOProcessingOn = setings.IoProcessingEnabled.Value;
		}

		if (setings.SoundTransmittingEnabled.HasValue)
		{
			secChannel.IsTransmitSoundOn = setings.SoundTransmittingEnabled.Value;
		}

		// When ports are supplied, they replace the whole stored map rather than merging into it.
		ModifyNetworPortsValues(secChannel, setings);

		if (setings.SoundVolume.HasValue)
		{
			secChannel.SoundVolume = setings.SoundVolume.Value;
		}

		if (setings.MainVideoAdditionalParams != null)
		{
			secChannel.MainStreamSettings.AdditionalParams = setings.MainVideoAdditionalParams;
		}

		if (setings.AltVideoAdditionalParams != null)
		{
			secChannel.AlternativeStreamSettings.AdditionalParams = setings.AltVideoAdditionalParams;
		}

		if (setings.MainStreamRotationMode.HasValue)
		{
			secChannel.MainStreamRotationMode = setings.MainStreamRotationMode.Value;
		}

		if (setings.AltStreamRotationMode.HasValue)
		{
			secChannel.AltStreamRotationMode = setings.AltStreamRotationMode.Value;
		}

		if (setings.DirectNetworkConnectionToCameraEnabled.HasValue)
		{
			// Inverted mapping: a request with direct connection true stores IsProxyEnabled as
			// false.
			secChannel.IsProxyEnabled = !setings.DirectNetworkConnectionToCameraEnabled.Value;
		}

		if (setings.GpuClientVideoDecodingEnabled.HasValue)
		{
			secChannel.IsUseDXVA = setings.GpuClientVideoDecodingEnabled.Value;
		}

		if (setings.AlternativeVideoDecoderEnabled.HasValue)
		{
			secChannel.IsUseAlternativeDecoder = setings.AlternativeVideoDecoderEnabled.Value;
		}
	}

	private void ModifyNetworPortsValues(SecChannel secChannel, RestConnectionSettings setings)
	{
		var externalNetworkPorts = setings.ExternalNetworkPorts;
		if (externalNetworkPorts != null)
		{
			// Rejects two entries that share a PortValue. For example, entries mapping 80 to 8080
			// and 554 to 8080 give 1 distinct value against a count of 2, so the method throws. A
			// repeated DefaultPortValue instead makes ToDictionary throw, because that is the
			// dictionary key.
			var portCount = externalNetworkPorts.Select((portInfo) => portInfo.PortValue).Distinct().Count();
			if (portCount != externalNetworkPorts.Count)
			{
				throw new RestParsingException(string.Format("field {0} has dublicate values", "externalNetworkPortInfos"));
			}

			secChannel.ExternalNetworkPorts = externalNetworkPorts.ToDictionary((networkPortInfo) => networkPortInfo.DefaultPortValue, (info) => new ExternalNetworkPortInfo(info.PortValue, info.IsExternallyDefined));
		}
	}

	private void CheckFieldsValues(SecChannel secChannel, RestConnectionSettings setings)
	{
		// An empty or null brand name for the stored model id means the model is unknown, so no
		// capability check can follow.
		if (string.IsNullOrEmpty(_supportChecker.GetDeviceBrandName(secChannel.DevTypeId)))
		{
			throw new RestParsingException(string.Format("value of {0} ({1}) is incorrect", "ModelId", setings.ModelId));
		}

		// Each check below reads the channel's stored model id. A check throws only for a value
		// the request explicitly set; it corrects values that were already stored.
		CheckAltStreamValues(secChannel, setings);
		CheckMultiChannelServerValues(secChannel, setings);
		CheckNetworkPortsValues(secChannel, setings);
		CheckPtzValues(secChannel, setings);
		CheckIoAndSoundValues(secChannel, setings);
		CheckVideoStreamFormatsValues(secChannel, setings);
	}

	private void CheckAltStreamValues(SecChannel secChannel, RestConnectionSettings setings)
	{
		// When the model has no alternative stream, an explicit true request fails, while a
		// previously stored true is silently turned off.
		if (!_supportChecker.AlternativeStreamIsSupported(secChannel.DevTypeId))
		{
			if (setings.AltVideoStreamEnabled == true)
			{
				throw new RestParsingException(string.Format("value of {0} is incorrect, alt stream is not supported", "AltVideoStreamEnabled"));
			}

			if (secChannel.UseAlternativeStream)
			{
				secChannel.UseAlternativeStream = false;
			}
		}
	}

	private void CheckVideoStreamFormatsValues(SecChannel secChannel, RestConnectionSettings setings)
	{
		// Both format lists come from the model. The requested main format must be in its list,
		// and a stored main format outside the list falls back to MJPEG if the model offers it,
		// otherwise to the first listed format.
		var mainVideoStreamFormats = _supportChecker.GetMainVideoStreamFormats(secChannel.DevTypeId);
		var altVideoStreamFormats = _supportChecker.GetAltVideoStreamFormats(secChannel.DevTypeId);

		if (setings.MainVideoStreamFormat.HasValue && !mainVideoStreamFormats.Contains(setings.MainVideoStreamFormat.Value))
		{
			throw new RestParsingException(string.Format("value of {0} is incorrect", "MainVideoStreamFormat"));
		}

		if (!mainVideoStreamFormats.Contains(secChannel.MainStreamSettings.StreamFormat))
		{
			secChannel.MainStreamSettings.StreamFormat = mainVideoStreamFormats.Contains(VideoStreamFormats.MJPEG) ? VideoStreamFormats.MJPEG : mainVideoStreamFormats.First();
		}

		if (setings.AltVideoStreamFormat.HasValue && !altVideoStreamFormats.Contains(setings.AltVideoStreamFormat.Value))
		{
			throw new RestParsingException(string.Format("value of {0} is incorrect", "AltVideoStreamFormat"));
		}

		// A model with no alternative formats gets NotSelected, and no further alt-format check is
		// made.
		if (!altVideoStreamFormats.Any())
		{
			secChannel.AlternativeStreamSettings.StreamFormat = VideoStreamFormats.NotSelected;
			return;
		}

		if (!altVideoStreamFormats.Contains(secChannel.AlternativeStreamSettings.StreamFormat))
		{
			// A stored alt format outside the list falls back to MPEG4_Part2 if offered, otherwise
			// to the first listed format.
			secChannel.AlternativeStreamSettings.StreamFormat = altVideoStreamFormats.Contains(VideoStreamFormats.MPEG4_Part2) ? VideoStreamFormats.MPEG4_Part2 : altVideoStreamFormats.First();
		}
	}

	private void CheckIoAndSoundValues(SecChannel secChannel, RestConnectionSettings setings)
	{
		// Sound input, sound output and IO follow the same rule: if unsupported, an explicit true
		// request throws and the stored flag is forced to false.
		if (!_supportChecker.SoundIsSupported(secChannel.DevTypeId))
		{
			if (setings.SoundReceivingEnabled == true)
			{
				throw new RestParsingException(string.Format("value of {0} is incorrect", "SoundReceivingEnabled"));
			}

			secChannel.IsSoundOn = false;
		}

		if (!_supportChecker.OutputSoundIsSupported(secChannel.DevTypeId))
		{
			if (setings.SoundTransmittingEnabled == true)
			{
				throw new RestParsingException(string.Format("value of {0} is incorrect", "SoundTransmittingEnabled"));
			}

			secChannel.IsTransmitSoundOn = false;
		}

		if (!_supportChecker.IoIsSupported(secChannel.DevTypeId))
		{
			if (setings.IoProcessingEnabled == true)
			{
				throw new RestParsingException(string.Format("value of {0} is incorrect", "IoProcessingEnabled"));
			}

			secChannel.IsIOProcessingOn = false;
		}

		var soundVolume = setings.SoundVolume;
		// The bounds are inclusive, so 0 and 100 pass and 101 throws. Only a value supplied in the
		// request is checked, and by this point it has already been copied to the channel.
		if (soundVolume != null && (soundVolume < 0 || soundVolume > 100))
		{
			throw new RestParsingException(string.Format("value of {0} ({1}) should be from 0 to 100", "soundVolume", soundVolume));
		}
	}

	private void CheckPtzValues(SecChannel secChannel, RestConnectionSettings setings)
	{
		// When the model lacks PTZ, an explicit true request throws, while a previously stored
		// true is cleared.
		if (!_supportChecker.PtzIsSupported(secChannel.DevTypeId))
		{
			if (setings.PtzEnabled == true)
			{
				throw new RestParsingException(string.Format("value of {0} is incorrect", "PtzEnabled"));
			}

			if (secChannel.IsPTZ)
			{
				secChannel.IsPTZ = false;
			}
		}
	}

	private void CheckNetworkPortsValues(SecChannel secChannel, RestConnectionSettings setings)
	{
		if (setings.ModelId != System.Guid.Empty)
		{
			var channelAdapter = new SecChannelPortsSource(secChannel);
			// Whatever the capability source returns for this model, with the channel wrapped as
			// the port source, replaces the stored port map, including any map just copied from
			// the request.
			secChannel.ExternalNetworkPorts = _supportChecker.GetExternalNetworkPorts(secChannel.DevTypeId, channelAdapter);
		}
	}

	private void CheckMultiChannelServerValues(SecChannel secChannel, RestConnectionSettings setings)
	{
		// Only video server models may keep the multi-channel server flag. Otherwise an explicit
		// true request throws and a stored true is cleared.
		if (!_supportChecker.DeviceIsVideoServer(secChannel.DevTypeId))
		{
			if (setings.MultiChannelServerEnabled == true)
			{
				throw new RestParsingException(string.Format("value of {0} is incorrect", "MultiChannelServerEnabled"));
			}

			if (secChannel.IsMultiChannelServer)
			{
				secChannel.IsMultiChannelServer = false;
			}
		}

		// For models whose channels start at one, a lower channel number is raised to 1. For
		// example, 0 becomes 1, while 3 is left unchanged.
		if (_supportChecker.IsServerStartChannelFromOne(secChannel.DevTypeId) && secChannel.ChannelNum < 1)
		{
			secChannel.ChannelNum = 1;
		}
	}
}
