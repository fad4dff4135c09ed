/*
 * Applies basic channel settings to every channel of a group at once. Each nullable property keeps
 * the last value set and starts out null. For the doorphone and alternative-stream flags, setting
 * null only stores it, while true or false is written to every channel in SecChannels. The motion
 * detector flag is passed on, null included, to a newly built motion detection helper over the
 * same channels.
 */
using System.Collections.Generic;
using Gardalor.Config;
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.TabCamerasForSecObject.CommonConfigLogic
{
	internal class MultiChannelBasicSettings : IChannelBasicSettings
	{
		/// <summary>
		/// Decides, per channel, whether the alternative stream may be switched on.
		/// </summary>
		private readonly IOneChannelConnectionFeatures _channelConnectionFeatures;
		/// <summary>
		/// Used only to build the motion detector features each time IsMotionDetectorActive is set.
		/// </summary>
		private readonly DeviceInfoProvider _deviceInfoProvider;

		private bool? _isDoorphone;
		private bool? _isAlternativeStreamActive;
		private bool? _isMotionDetectorActive;

		public MultiChannelBasicSettings(List<SecChannel> secChannels, IOneChannelConnectionFeatures channelConnectionFeatures, DeviceInfoProvider deviceInfoProvider)
		{
			SecChannels = secChannels;
			_channelConnectionFeatures = channelConnectionFeatures;
			_deviceInfoProvider = deviceInfoProvider;
			_isAlternativeStreamActive = null;
			_isMotionDetectorActive = null;
		}

		public bool IsSpecialRecorderLicenseActive
		{
			// Always false when several channels are edited together; a value set is not taken.
			get => false;
			set { }
		}

		/// <summary>
		/// Not set in the constructor, so like the other two flags it starts as null.
		/// </summary>
		public bool? IsDoorphone
		{
			get => _isDoorphone;
			set
			{
				_isDoorphone = value;
				if (_isDoorphone.HasValue == false)
				{
					return;
				}

				foreach (SecChannel secChannel in SecChannels)
				{
					secChannel.IsDoorphone = _isDoorphone.Value;
				}
			}
		}

		public List<SecChannel> SecChannels { get; }

		public bool? IsAlternativeStreamActive
		{
			get => _isAlternativeStreamActive;
			set
			{
				_isAlternativeStreamActive = value;
				if (_isAlternativeStreamActive.HasValue == false)
				{
					return;
				}

				// False turns the stream off on every channel. True turns it on only where it is
				// supported: with three channels of which two support it, two end up true and one
				// false.
				foreach (SecChannel secChannel in SecChannels)
				{
					if (_isAlternativeStreamActive.Value == false)
					{
						secChannel.UseAlternativeStream = false;
					}
					else
					{
						bool canBeEnabled = _channelConnectionFeatures.IsAltStreamSupported(secChannel);
						secChannel.UseAlternativeStream = canBeEnabled;
					}
				}
			}
		}

		public bool? IsMotionDetectorActive
		{
			get => _isMotionDetectorActive;
			set
			{
				_isMotionDetectorActive = value;
				// A new helper is built on each set, so no motion detection state is kept between
				// sets.
				var multiChannelMotionDetectionSettings = new MultiChannelMotionDetectionSettings(SecChannels, new OneChannelMotionDetectorFeatures(_deviceInfoProvider));
				multiChannelMotionDetectionSettings.ApplyIsMotionDetectorEnabledSettings(_isMotionDetectorActive);
			}
		}
	}
}
