/*
 * Reports a disk by its info text and number together with an integer status code. All three
 * fields stay public and writable after construction.
 */
namespace Gardalor.IpDevices.Events
{
    public class HardDiskStatusChangedDeviceEvent : IpDeviceEvent
    {
        public HardDiskStatusChangedDeviceEvent(string diskInfo, int diskNumber, int codeStatus)
        {
            DiskInfo = diskInfo;
            DiskNumber = diskNumber;
            CodeStatus = codeStatus;
        }

        public string DiskInfo;
        public int DiskNumber;
        public int CodeStatus;
    }
}
