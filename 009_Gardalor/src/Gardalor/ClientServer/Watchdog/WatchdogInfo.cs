using System;

namespace Gardalor.ClientServer.Watchdog
{
    /// <summary>What a hardware watchdog tells of itself.</summary>
    [Serializable]
    public class WatchdogInfo
    {
        public WatchdogInfo(byte firmwareVersion)
        {
            FirmwareVersion = firmwareVersion;
        }

        public byte FirmwareVersion { get; private set; }
    }
}
