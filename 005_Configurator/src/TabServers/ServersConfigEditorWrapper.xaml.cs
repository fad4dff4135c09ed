/*
 * Code-behind that builds the servers tab's main view model when it gets a ServersConfigEditorVm
 * as DataContext, and disposes that view model when unloaded.
 */
namespace Configurator.TabServers
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;

    /// <summary>
    /// Логика взаимодействия для ServersConfigEditorWrapper.xaml
    /// </summary>
    public partial class ServersConfigEditorWrapper
    {
        public ServersConfigEditorWrapper()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            _mainServerVm?.Dispose();
        }

        /// <summary>
        /// Async void because it is an event handler; a DataContext that is not a
        /// ServersConfigEditorVm makes the cast throw.
        /// </summary>
        private async void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }

            var serversConfigEditorVm = (ServersConfigEditorVm)DataContext;
            var serversViewModelsFactory = serversConfigEditorVm.ServersViewModelsFactory;
            // Task.Run creates the view model off the UI thread; the await resumes on the UI
            // context, so the view binding and event wiring that follow run there.
            await Task.Run(() => { _mainServerVm = serversViewModelsFactory.CreateMainServerVm(); });
            MainServerView.DataContext = _mainServerVm;
            serversConfigEditorVm.StorageAvailabilityChanged += _mainServerVm.NotifyStorageAvailableChanged;
            _mainServerVm.CameraChanged += serversConfigEditorVm.NotifyCameraChanged;
            _mainServerVm.NewLicenseKeyWasInstalled += serversConfigEditorVm.NotifyNewLicenseKeyWasInstalled;
            // Guid.Empty means no server was requested before loading, so the first server that
            // MainServerVm selected stays selected.
            if (serversConfigEditorVm.InitialSelectedServerId != Guid.Empty)
            {
                _mainServerVm.NotifyServerChanged(serversConfigEditorVm.InitialSelectedServerId);
            }

            // Called last, after the view is bound and all events are wired.
            serversConfigEditorVm.FinishLoading?.Invoke();
        }

        private MainServerVm _mainServerVm;
    }
}
