/*
 * Holds the servers editor tab's state until its main view model exists: the factory, a
 * finish-loading callback and a server to select once loading completes. It also passes storage
 * availability, camera and license key notifications between the hosting code and the view.
 */
namespace Configurator.TabServers
{
    using System;
    using GUISDK.Helpers;

    internal class ServersConfigEditorVm : BaseViewModel, IDisposable
    {
        public event Action NewLicenseKeyWasInstalled;

        public Action FinishLoading { get; private set; }

        public IServersViewModelsFactory ServersViewModelsFactory { get; private set; }

        public Guid InitialSelectedServerId { get; private set; }

        /// <summary>
        /// Resets InitialSelectedServerId to Guid.Empty, which the wrapper treats as no pending
        /// selection.
        /// </summary>
        public void Initialize(IServersViewModelsFactory serversViewModelsFactory, Action finishLoading)
        {
            ServersViewModelsFactory = serversViewModelsFactory;
            FinishLoading = finishLoading;
            InitialSelectedServerId = Guid.Empty;
        }

        /// <summary>
        /// Clears the storage availability and camera subscribers.
        /// </summary>
        public void Dispose()
        {
            StorageAvailabilityChanged = null;
            CameraChanged = null;
        }

        public event Action<bool> StorageAvailabilityChanged;

        public event Action<Guid> CameraChanged;

        public void NotifyStorageAvailablityChanged(bool value)
        {
            StorageAvailabilityChanged?.Invoke(value);
        }

        public void NotifyCameraChanged(Guid channelId)
        {
            CameraChanged?.Invoke(channelId);
        }

        /// <summary>
        /// Only records the id; the wrapper applies it after it has built the main view model.
        /// </summary>
        public void NotifyServerChanged(Guid serverId)
        {
            InitialSelectedServerId = serverId;
        }

        public void NotifyNewLicenseKeyWasInstalled()
        {
            NewLicenseKeyWasInstalled?.Invoke();
        }
    }
}
