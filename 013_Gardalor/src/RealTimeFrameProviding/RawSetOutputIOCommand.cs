/*
 * Command to set one digital output, carrying the same port id and value arguments as
 * IDigitalOutputsController.SetOutput(int, int).
 */
namespace Gardalor.RealTimeFrameProviding
{
    public class RawSetOutputIOCommand:RawIOCommand
    {
        private int portID;
        private int value;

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
        public int Value 
        {
            get 
            {
                return value;
            }
            set 
            { 
                // The this qualifier is needed because the setter's implicit value parameter hides
                // the field of the same name.
                this.value = value;
            } 
        }

        public RawSetOutputIOCommand(int portID, int value)
        {
            this.portID = portID;
            this.value = value;
        }
    }
}
