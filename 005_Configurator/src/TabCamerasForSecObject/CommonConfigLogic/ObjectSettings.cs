/*
 * Presents a group of channels as a single IChannelSettings object. The constructor builds each
 * settings section once over the same channel list. The archive, connection and motion-detection
 * sections wrap per-channel feature objects fed by the device info provider, and the binding
 * section uses the shared CommonConfig. IsDisabled holds a three-state value: setting true or
 * false writes it to every channel, while null is only stored.
 */
using System.Collections.Generic;
using Gardalor.Config;
using Configurator.Common;
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.TabCamerasForSecObject.CommonConfigLogic
{
    class ObjectSettings : IChannelSettings
    {
        /// <summary>
        /// The same list is passed to every section built in the constructor.
        /// </summary>
        private readonly List<SecChannel> _secChannels;
        /// <summary>
        /// The getter returns what was last set here; it does not read the channels' own values.
        /// </summary>
        private bool? _isDisabled;

        public ObjectSettings(List<SecChannel> secChannels, string name,
            IDeviceInfoProvider deviceInfoProvider, CommonConfig commonConfig, IChannelServerProvider channelServerProvider)
        {
            _secChannels = secChannels;
            Name = name;

            ChannelGeneralSettings = new MultiChannelGeneralSettings(secChannels);

            IOneChannelArchiveFeatures channelArchiveFeatures = new OneChannelArchiveFeatures(deviceInfoProvider);
            ChannelArchiveSettings = new MultiChannelArchiveSettings(secChannels, channelArchiveFeatures);

            IOneChannelConnectionFeatures channelConnectionFeatures = new OneChannelConnectionFeatures(deviceInfoProvider);
            ChannelConnectionSettings = new MultiChannelConnectionSettings(secChannels, channelConnectionFeatures);

            IOneChannelMotionDetectorFeatures channelMotionDetectionFeatures = new OneChannelMotionDetectorFeatures(deviceInfoProvider);
            ChannelMotionDetectionSettings = new MultiChannelMotionDetectionSettings(secChannels, channelMotionDetectionFeatures);

            ChannelToServersBinding = new MultiChannelToServersBinding(commonConfig, secChannels, channelServerProvider);
            ChannelAnalyticsSettings = new MultiChannelAnalyticsSettings(secChannels);
            ChannelEventProcessorsSettings = new MultiChannelEventProcessorsSettings(secChannels);
        }

        public MultiChannelGeneralSettings ChannelGeneralSettings { get; }
        public IChannelArchiveSettings ChannelArchiveSettings { get; }
        public MultiChannelConnectionSettings ChannelConnectionSettings { get; }
        /// <summary>
        /// The explicit interface members return the same instances as the public properties, which
        /// expose the concrete multi-channel types.
        /// </summary>
        IChannelGeneralSettings IChannelSettings.ChannelGeneralSettings => ChannelGeneralSettings;
        IChannelConnectionSettings IChannelSettings.ChannelConnectionSettings => ChannelConnectionSettings;
        public IChannelAnalyticsSettings ChannelAnalyticsSettings { get; }
        public IChannelMotionDetectionSettings ChannelMotionDetectionSettings { get; }
        public IChannelToServersBinding ChannelToServersBinding { get; }
        public TabAutomation.ExternalSystems.IChannelEventProcessorsSettings ChannelEventProcessorsSettings { get; }
        public string Name { get; }

        public bool? IsDisabled
        {
            get => _isDisabled;
            set
            {
                _isDisabled = value;

                // Null leaves each channel's own IsDisabled untouched.
                if (value == null)
                    return;

                foreach (var channel in _secChannels)
                {
                    channel.IsDisabled = value.Value;
                }
            }
        }
    }
}
