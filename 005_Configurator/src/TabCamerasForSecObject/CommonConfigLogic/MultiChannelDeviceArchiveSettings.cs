/*
 * Applies the camera-side archive options to a group of channels at once. Each nullable property
 * stores the choice and calls a helper that, when the value is not null, writes to every
 * SecChannel after asking IOneChannelArchiveFeatures what that channel allows. Changing archive
 * use also re-runs the other three helpers, so their stored choices are written again after
 * archive use changes. Apart from the plain archive count, the count methods only count a
 * sub-option on channels that use the device archive, so the caller can tell whether all, some or
 * none carry it.
 */
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.TabCamerasForSecObject.CommonConfigLogic
{
    internal class MultiChannelDeviceArchiveSettings : IChannelDeviceArchiveSettings
    {
        private readonly IOneChannelArchiveFeatures _oneChannelFeatures;

        /// <summary>
        /// Null means the group holds no single choice for that option, and its apply helper then
        /// leaves the channels untouched.
        /// </summary>
        private bool? _isDeviceArchiveActive;
        private bool? _isDeviceArchiveSyncActive;
        private bool? _sdVideoCorrectionIsActive;
        private bool? _sdVideoStabilizationIsActive;

        public MultiChannelDeviceArchiveSettings(List<SecChannel> secChannels, IOneChannelArchiveFeatures oneChannelArchiveFeatures)
        {
            _oneChannelFeatures = oneChannelArchiveFeatures;
            SecChannels = secChannels;

            _isDeviceArchiveActive = null;
            _isDeviceArchiveSyncActive = null;
            _sdVideoCorrectionIsActive = null;
            _sdVideoStabilizationIsActive = null;
        }

        public List<SecChannel> SecChannels { get; }
        /// <summary>
        /// Stored only; no code here passes it on to the channels.
        /// </summary>
        public DeviceStorageType DeviceStorageType { get; set; }

        public bool? IsDeviceArchiveActive
        {
            get { return _isDeviceArchiveActive; }
            set
            {
                _isDeviceArchiveActive = value;
                // Archive use is written first, then the synchronization, correction and
                // stabilization choices are reapplied; each of those helpers returns at once if
                // its own value is null.
                ApplyIsUseDeviceArchiveSettings();
                ApplyDeviceArchiveSynchronizationSettings();
                ApplySdVideoCorrectionEnabledSettings();
                ApplySdVideoStabilizationEnabledSettings();
            }
        }

        public bool? IsDeviceArchiveSyncActive
        {
            get { return _isDeviceArchiveSyncActive; }
            set
            {
                _isDeviceArchiveSyncActive = value;
                ApplyDeviceArchiveSynchronizationSettings();
            }
        }

        public bool? SdVideoCorrectionIsActive
        {
            get { return _sdVideoCorrectionIsActive; }
            set
            {
                _sdVideoCorrectionIsActive = value;
                ApplySdVideoCorrectionEnabledSettings();
            }
        }

        public bool? SdVideoStabilizationIsActive
        {
            get { return _sdVideoStabilizationIsActive; }
            set
            {
                _sdVideoStabilizationIsActive = value;
                ApplySdVideoStabilizationEnabledSettings();
            }
        }

        public int GetCountOfChannelsWithDeviceArchiveIsActive()
        {
            return SecChannels.Count(channel => channel.IsUseDeviceArchive);
        }

        public int GetCountOfChannelsWithArchiveStabilizationIsActive()
        {
            // A channel with stabilization on but the device archive off is not counted; the
            // correction and sync counts below use the same rule.
            return SecChannels.Count(channel => channel.IsUseDeviceArchive && channel.SDVideoStabilizationEnabled);
        }

        public int GetCountOfChannelsWithArchiveCorrectionIsActive()
        {
            return SecChannels.Count(channel => channel.IsUseDeviceArchive && channel.SDVideoCorrectionEnabled);
        }

        public int GetCountOfChannelsWithArchiveSyncIsActive()
        {
            return SecChannels.Count(channel => channel.IsUseDeviceArchive && channel.DeviceArchiveSynchronization);
        }

        private void ApplyDeviceArchiveSynchronizationSettings()
        {
            if (_isDeviceArchiveSyncActive == null)
            {
                return;
            }
            foreach (var channel in SecChannels)
            {
                // On: the channel gets whatever CanTurnOn returns, so a channel that cannot sync
                // is set to false. Off: the flag becomes the inverse of CanTurnOff, so a channel
                // that cannot be turned off stays true.
                if (_isDeviceArchiveSyncActive.Value)
                {
                    var canTurnOn = _oneChannelFeatures.CanTurnOnDeviceArchiveSynchronization(channel);
                    channel.DeviceArchiveSynchronization = canTurnOn;
                }
                else
                {
                    var canTurnOff = _oneChannelFeatures.CanTurnOffDeviceArchiveSynchronization(channel);
                    channel.DeviceArchiveSynchronization = !canTurnOff;
                }
            }
        }

        private void ApplyIsUseDeviceArchiveSettings()
        {
            if (_isDeviceArchiveActive == null)
            {
                return;
            }
            foreach (var channel in SecChannels)
            {
                // Same rule as synchronization: for example, a request to switch off on a channel
                // whose CanTurnOffDeviceArchiveUsing is false leaves IsUseDeviceArchive true.
                if (_isDeviceArchiveActive.Value)
                {
                    var canTurnOn = _oneChannelFeatures.CanTurnOnDeviceArchiveUsing(channel);
                    channel.IsUseDeviceArchive = canTurnOn;
                }
                else
                {
                    var canTurnOff = _oneChannelFeatures.CanTurnOffDeviceArchiveUsing(channel);
                    channel.IsUseDeviceArchive = !canTurnOff;
                }
            }
        }

        private void ApplySdVideoCorrectionEnabledSettings()
        {
            if (_sdVideoCorrectionIsActive == null)
            {
                return;
            }
            foreach (var channel in SecChannels)
            {
                // Switching off is applied to each channel without a check; switching on sets each
                // channel to what IsSdVideoCorrectionEnabled returns for it.
                if (!_sdVideoCorrectionIsActive.Value)
                {
                    channel.SDVideoCorrectionEnabled = false;
                }
                else
                {
                    var enabled = _oneChannelFeatures.IsSdVideoCorrectionEnabled(channel);
                    channel.SDVideoCorrectionEnabled = enabled;
                }
            }
        }

        private void ApplySdVideoStabilizationEnabledSettings()
        {
            if (_sdVideoStabilizationIsActive == null)
            {
                return;
            }
            foreach (var channel in SecChannels)
            {
                // Same pattern as correction: off is applied to every channel, on follows
                // IsSdVideoStabilizationEnabled per channel.
                if (!_sdVideoStabilizationIsActive.Value)
                {
                    channel.SDVideoStabilizationEnabled = false;
                }
                else
                {
                    var enabled = _oneChannelFeatures.IsSdVideoStabilizationEnabled(channel);
                    channel.SDVideoStabilizationEnabled = enabled;
                }
            }
        }
    }
}
