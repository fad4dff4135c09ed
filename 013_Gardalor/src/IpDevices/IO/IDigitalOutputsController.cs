/*
 * Drives a device's digital outputs: set a port to a value or a pulse sequence, read states,
 * reinitialize or clean up.
 */
using System.Collections.Generic;

namespace Gardalor.IpDevices.IO
{
    public interface IDigitalOutputsController
    {
        void Reinitialization();
        void CleanUp();
        
        DigitalOutputsCapabilities GetCapabilities();

        void SetOutput(int portId, int value);
        void SetOutput(int portId, DigitalImpulse[] pulses);
        List<DigitalPort> GetOutputsStates();
    }
}
