/*
 * Clears camera-side stream overrides for any channel whose device type is not the ONVIF type, and
 * copies a device's per-stream, per-format parameter table into a new dictionary. Both helpers are
 * stateless and act only on their arguments.
 */
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Config;
using Gardalor.IpDevices.Registration;
using Configurator.Common;

namespace Configurator.TabCameras.TabConnection
{
    internal static class BrandAndModelActions
    {
        public static void ResetOnvifSettings(System.Guid devTypeId, ChannelConnectionSettings channelConnectionSettings)
        {
            // ONVIF channels keep their stream choices. Every other device type falls through to
            // the reset below.
            if (devTypeId == DeviceHelper.OnvifDeviceGuid)
            {
                return;
            }

            channelConnectionSettings.MainStreamSettings.IsUsingCamCompressionSetting = true;
            channelConnectionSettings.MainStreamSettings.IsUsingCamFrameRateSetting = true;
            channelConnectionSettings.MainStreamSettings.IsUsingCamResolutionSetting = true;

            channelConnectionSettings.AlternativeStreamSettings.IsUsingCamCompressionSetting = true;
            channelConnectionSettings.AlternativeStreamSettings.IsUsingCamFrameRateSetting = true;
            channelConnectionSettings.AlternativeStreamSettings.IsUsingCamResolutionSetting = true;
            // Dropping the ONVIF block together with the flags above leaves no ONVIF-specific data
            // on a non-ONVIF channel.
            channelConnectionSettings.OnvifSettings = null;
        }

        public static Dictionary<StreamTypes, Dictionary<VideoStreamFormats, DeviceParameters>> TryBuildDeviceParametersMap(
            System.Guid devTypeId, IDeviceInfoProvider deviceInfoProvider)
        {
            // Only the outer dictionary is newly built here. A null map from the provider would
            // make ToDictionary throw.
            return deviceInfoProvider.GetDeviceParametersMap(devTypeId).ToDictionary(deviceParams => deviceParams.Key,
                deviceParams => deviceParams.Value);
        }
    }
}
