/*
 * Serializable record of device capabilities.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    public class DeviceCapabilities
    {
        /// <summary> Версия прошивки </summary>
        public readonly string FirmwareVersion;

        /// <summary> Профайлы камер </summary>
        public readonly System.Collections.Generic.List<string> CamerasProfiles;

        /// <summary>
        /// Each constructor sets only one of the two fields and leaves the other null, so readers
        /// must check for null.
        /// </summary>
        public DeviceCapabilities(string firmwareVersion)
        {
            FirmwareVersion = firmwareVersion;
        }

        public DeviceCapabilities(System.Collections.Generic.List<string> camerasProfiles)
        {
            CamerasProfiles = camerasProfiles;
        }
    }
}
