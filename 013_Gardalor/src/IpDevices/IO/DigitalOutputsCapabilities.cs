/*
 * Counts of a device's inputs and outputs, and which output features it supports.
 */
using System;

namespace Gardalor.IpDevices.IO
{
    [System.Serializable]
    public struct DigitalOutputsCapabilities
    {
        public int InputsCount;
        public int OutputsCount;
        public bool ImpulseModeSupports;
        public bool OutputsStatesRequestSupported;
    }
}
