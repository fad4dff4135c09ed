/*
 * Holds either a firmware version or a list of camera profiles. Each constructor sets only one of
 * them, so the other field stays null.
 */
using System;
using System.Collections.Generic;

namespace Gardalor.IpDevices
{
    [Serializable]
    public class DeviceCapabilities
    {
        public readonly String FirmwareVersion;
        public readonly List<String> CamerasProfiles;

        #region Constructors

        public DeviceCapabilities(String firmwareVersion)
        {
            FirmwareVersion = firmwareVersion;
        }

        /// <summary>
        /// Keeps the caller's list reference. The readonly field cannot be reassigned, but the
        /// list's contents can still change.
        /// </summary>
        public DeviceCapabilities(List<string> camerasProfiles)
        {
            CamerasProfiles = camerasProfiles;
        }

        #endregion
    }
}
