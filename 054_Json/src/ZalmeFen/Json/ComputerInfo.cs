/*
 * Serializable snapshot filled by NetworkMonitor: CPU, two memory figures in megabytes, and a
 * per-adapter traffic list.
 */
using System;
using System.Collections.Generic;

namespace ZalmeFen.Json
{
    [Serializable]
    public class ComputerInfo
    {
        public double Cpu { get; set; }

        public double RamMb { get; set; }

        public double TotalRamMb { get; set; }

        public List<NetworkAdapterInfo> Adapters { get; set; }
    }
}
