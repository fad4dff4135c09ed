/*
 * View model for the offline soft-key step that builds a C2V packet and hands it to the host for
 * saving. Run fetches the raw soft-key bytes from the server provider on a worker task. Then, on
 * the calling synchronization context, it packetizes them with the activation code and sets
 * IsC2VGenerated. SaveC2VCommand passes those bytes to the host-supplied SaveC2VMethod, whose
 * returned path enables Next, and GoNext reports that path through SavedC2V. Generation failures
 * are reported through FailedC2VGeneration or ErrorSavindToDriveC2V rather than thrown.
 */
using Gardalor.GUI;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Configurator.LicenseInstall
{
    internal class SoftKeyOfflineC2VGeneratorVm : LicenseInstallStepVm
    {
        private readonly IServerLicenseKeysInfoProvider _serverLicenseKeysInfoProvider;
        private byte[] _packetizedC2Vbytes;
        private string _c2VFilePath;

        /// <summary>
        /// Host callback that writes the packetized bytes and returns a file path; the step treats
        /// the save as done only when that path is non-empty.
        /// </summary>
        public delegate string SaveC2VDelegate(Guid activationCode, byte[] c2VBytes);
        
        public SaveC2VDelegate SaveC2VMethod;

        public SoftKeyOfflineC2VGeneratorVm(Guid activationCode, string c2VFilePath, IServerLicenseKeysInfoProvider serverLicenseKeysInfoProvider)
        {
            ActivationCode = activationCode;
            _serverLicenseKeysInfoProvider = serverLicenseKeysInfoProvider;

            // A path to an existing file resumes the step: its bytes are reused as the packet, and
            // Next is enabled at once.
            if (!string.IsNullOrEmpty(c2VFilePath) && File.Exists(c2VFilePath))
            {
                _c2VFilePath = c2VFilePath;
                _packetizedC2Vbytes = File.ReadAllBytes(_c2VFilePath);
                IsC2VGenerated = true;
                IsC2VSaved = true;
                CanNext = true;
            }

            // Back is available on this step from the start, whether or not a file was given.
            CanBack = true;
            SaveC2VCommand = new RelayCommand(OnSaveC2VCommand);
        }

        public event Action<string> SavedC2V;

        public Action FailedC2VGeneration;
        public Action ErrorSavindToDriveC2V;
        public readonly Guid ActivationCode;

        public ICommand SaveC2VCommand { get; private set; }

        public bool IsC2VGenerated
        {
            get { return NotifyPropertyGet(() => IsC2VGenerated); }

            set { NotifyPropertySet(() => IsC2VGenerated, value); }
        }

        public bool IsC2VSaved
        {
            get { return NotifyPropertyGet(() => IsC2VSaved); }

            set { NotifyPropertySet(() => IsC2VSaved, value); }
        }

        private void OnSaveC2VCommand(object obj)
        {
            // The host must assign SaveC2VMethod before the command runs; otherwise the command
            // throws.
            if (SaveC2VMethod == null)
            {
                throw new Gardalor.GardalorException("Не установлен делегат SaveC2VMethod у SoftKeyOfflineC2VGeneratorVm");
            }
            _c2VFilePath = SaveC2VMethod(ActivationCode, _packetizedC2Vbytes);
            // For example, a returned empty string leaves Next disabled, while any non-empty path
            // enables it.
            CanNext = !string.IsNullOrEmpty(_c2VFilePath);
        }

        public Action Back;

        public override void GoBack()
        {
            if (Back != null)
            {
                Back();
            }
        }

        public override void Dispose()
        {
            FailedC2VGeneration = null;
            ErrorSavindToDriveC2V = null;
            SavedC2V = null;
        }

        public override void Run()
        {
            base.Run();
            // The continuation is attached before Start and bound to the current synchronization
            // context. Run must therefore be called on a thread that has one, such as the UI
            // thread, and the property updates in ContinuationAction happen there.
            var getC2VTask = new Task<byte[]>(GetSoftKeyC2VRoutine, TaskCreationOptions.LongRunning);
            getC2VTask.ContinueWith(ContinuationAction, TaskScheduler.FromCurrentSynchronizationContext());
            getC2VTask.Start(TaskScheduler.Default);
        }

        public override void GoNext()
        {
            if (SavedC2V != null)
            {
                // Passes the path from the last save, or the one given to the constructor when
                // resuming an existing file.
                SavedC2V(_c2VFilePath);
            }
        }

        public void NotifyAboutNotSavedC2V()
        {
            if (ErrorSavindToDriveC2V != null)
            {
                ErrorSavindToDriveC2V();
            }
        }

        private byte[] GetSoftKeyC2VRoutine()
        {
            return _serverLicenseKeysInfoProvider.GetSoftKeyC2VBytes();
        }

        private void ContinuationAction(Task<byte[]> t)
        {
            try
            {
                // IsFaulted and IsCanceled are checked first, so Result is read only on a task
                // that ran to completion; a null byte array also counts as a failed generation.
                if (t.IsFaulted || t.IsCanceled || t.Result == null)
                {
                    if (FailedC2VGeneration != null)
                    {
                        FailedC2VGeneration();
                    }
                    return;
                }

                var software_lock = t.Result;
                // If packetizing throws, the catch below logs the exception and raises
                // ErrorSavindToDriveC2V instead of FailedC2VGeneration.
                _packetizedC2Vbytes = LicensePacketizer.PacketizeC2VBytes(software_lock, ActivationCode);
                IsC2VGenerated = true;
            }
            catch (Exception e)
            {
                BaseCatchFinallyBlock(e);
                NotifyAboutNotSavedC2V();
            }
        }
    }
}
