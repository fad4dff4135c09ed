using System;

namespace Configurator.LicenseInstall
{
    /// <summary>
    /// The last offline soft key stage: the user sends the saved request file (C2VFilePath) and opens
    /// the licence file that comes back; Next hands its bytes on to the installer.
    /// </summary>
    internal class SoftKeyOfflineOpenKeyFileVm : LicenseInstallStepVm
    {
        public event Action<byte[]> SoftKeyBytesLoaded;
        public event Action Back;

        public SoftKeyOfflineOpenKeyFileVm(string c2VFilePath)
        {
            C2VFilePath = c2VFilePath;
            CanBack = true;
        }

        public string C2VFilePath { get; private set; }

        public byte[] SoftKeyLicenseData
        {
            get { return NotifyPropertyGet(() => SoftKeyLicenseData); }
            set
            {
                NotifyPropertySet(() => SoftKeyLicenseData, value);
                CanNext = value != null;
            }
        }

        public override void Dispose()
        {
            SoftKeyBytesLoaded = null;
            Back = null;
        }

        public override void GoNext()
        {
            if (SoftKeyBytesLoaded != null) SoftKeyBytesLoaded(SoftKeyLicenseData);
        }

        public override void GoBack()
        {
            if (Back != null) Back();
        }
    }
}
