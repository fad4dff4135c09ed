/*
 * Command types for channels: a camera command marker and manual recording switches. Each switch
 * subtype fixes RecState, true to enable and false to disable.
 */
using Gardalor.IpDevices.IO;

namespace Gardalor.RealTimeFrameProviding
{
    public class RawCameraCommand : RawChannelCommand
    {
    }
    public abstract class RawSwitchManualRecCommand : RawChannelCommand
    {
        public bool RecState;
    }

    public class RawEnableRecordingCommand : RawSwitchManualRecCommand
    {
        public int TimeInterval;

        public RawEnableRecordingCommand()
        {
            RecState = true;
            // -1 marks an enable with no time interval given; the other constructor stores the
            // caller's milliseconds unchecked.
            TimeInterval = -1;
        }

        public RawEnableRecordingCommand(int msInterval)
        {
            RecState = true;
            TimeInterval = msInterval;
        }
    }

    public class RawDisableRecordingCommand : RawSwitchManualRecCommand
    {
        public RawDisableRecordingCommand()
        {
            RecState = false;
        }
    }
}
