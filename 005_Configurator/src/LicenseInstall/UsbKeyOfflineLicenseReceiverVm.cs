/*
 * View model for the step that holds license bytes loaded for one USB key. On Next, it compares
 * the first four bytes, read as a UInt32, with the selected key's id, then either passes the bytes
 * on or raises the mismatch event.
 */
using System;
using System.IO;

namespace Configurator.LicenseInstall
{
    internal class UsbKeyOfflineLicenseReceiverVm : LicenseInstallStepVm
    {
        private readonly UsbKeyInfo _usbKeyInfo;

        public event Action<byte[]> SuccessReceivedLicenseBytes;
        public event Action LicenceFileNotMatchUsbId;
        public event Action Back;

        /// <summary>
        /// Next is enabled for any non-null data, even data that is too short. Validation waits
        /// until GoNext.
        /// </summary>
        public byte[] UsbKeyLicenseData
        {
            get { return NotifyPropertyGet(() => UsbKeyLicenseData); }
            set
            {
                NotifyPropertySet(() => UsbKeyLicenseData, value);
                CanNext = value != null;
            }
        }

        /// <summary>
        /// Drops all subscribers so the wizard's handlers are not kept alive by this step.
        /// </summary>
        public override void Dispose()
        {
            SuccessReceivedLicenseBytes = null;
            LicenceFileNotMatchUsbId = null;
            Back = null;
        }

        public UsbKeyOfflineLicenseReceiverVm(UsbKeyInfo usbKeyInfo)
            : base()
        {
            _usbKeyInfo = usbKeyInfo;
            CanBack = true;
        }

        public override void GoNext()
        {
            if (IsLicenseSuitableForSelectedKey())
            {
                if (SuccessReceivedLicenseBytes != null)
                    SuccessReceivedLicenseBytes(UsbKeyLicenseData);
            }
            else
            {
                if (LicenceFileNotMatchUsbId != null)
                    LicenceFileNotMatchUsbId();
            }
        }

        public override void GoBack()
        {
            if (Back != null)
                Back();
        }

        /// <summary>
        /// BinaryReader reads little-endian. For example, data starting with 2B 1A 00 00 gives
        /// 0x00001A2B = 6699, which matches a key whose KeyId is 6699. Data shorter than four bytes
        /// fails the check, and GoNext raises the mismatch event.
        /// </summary>
        private bool IsLicenseSuitableForSelectedKey()
        {
            if (UsbKeyLicenseData == null || UsbKeyLicenseData.Length < sizeof(UInt32))
                return false;
            using (var stream = new MemoryStream(UsbKeyLicenseData))
            {
                using (var br = new BinaryReader(stream))
                {
                    var usbKeyId = br.ReadUInt32();
                    return _usbKeyInfo.KeyId == usbKeyId;
                }
            }
        }
    }
}
