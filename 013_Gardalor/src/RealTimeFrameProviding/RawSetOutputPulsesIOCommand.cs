/*
 * Command to drive one digital output with a pulse sequence, carrying the same arguments as the
 * pulse overload of SetOutput.
 */
namespace Gardalor.RealTimeFrameProviding
{
     public class RawSetOutputPulsesIOCommand:RawIOCommand
    {
        private int portID;
        private DigitalImpulse[] pulses;

        public int PortID 
        {
            get 
            {
                return portID;
            }
            set 
            { 
                portID = value; 
            } 
        }
        public DigitalImpulse[] Pulses
        {
            get 
            {
                return pulses;
            }
            set 
            { 
                pulses = value;
            } 
        }

        public RawSetOutputPulsesIOCommand(int portID, DigitalImpulse[] pulses)
        {
            this.portID = portID;
            // Keeps the caller's array reference rather than a copy, so later changes to that
            // array show through Pulses.
            this.pulses = pulses;
        }
    }
}
