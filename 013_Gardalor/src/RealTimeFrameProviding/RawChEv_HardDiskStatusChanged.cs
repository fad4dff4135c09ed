/*
 * Channel event reporting a disk status change through a disk number, a status text and a status
 * code.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [Guid("0261EBEE-FE03-4A13-8327-1B62D3B6F9E5")]
    public class RawChEv_HardDiskStatusChanged : RawChannelEvent
    {
        /// <summary>
        /// Статус диска.
        /// </summary>
        public string DiskInfo;
        public int DiskNumber;
        /// <summary>
        /// Код статуса диска.
        /// </summary>
        public int CodeStatus;

        public RawChEv_HardDiskStatusChanged(string diskInfo, int diskNumber, int codeStatus)
        {
            DiskInfo = diskInfo;
            DiskNumber = diskNumber;
            CodeStatus = codeStatus;
        }

        /// <summary>
        /// Always reports None, so this event type is marked as not to be saved. It also has no
        /// EventDatabaseName attribute, which would otherwise name the database it is archived to.
        /// </summary>
        public override EventArchiveSaveMode SaveMode
        {
            get
            {
                return EventArchiveSaveMode.None;
            }
        }
    }
}
