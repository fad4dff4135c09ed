/*
 * Groups the simple diagnostic panel: a per-stream-type connection status and a network ports
 * checker. Raw events feed only the stream status, because port rows are driven by the checker's
 * own events; Stop and Clear reach both children.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Gardalor.RealTimeFrameProviding;
using Configurator.Annotations;
using Configurator.TabCameras.NetworkPortsSetup;
using Configurator.TabCameras.NetworkPortsSetup.Model;

namespace Configurator.Diagnostic.LogVisualizer.ViewModel
{
    internal class SimpleLogVisualizerViewModel : IDisposable, INotifyPropertyChanged
    {
        #region Private fields

        /// <summary>
        /// Starts true, unlike the advanced view model's IsVisible, so the simple panel is visible
        /// from the start while the advanced one is not.
        /// </summary>
        private bool _isVisible = true;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (value == _isVisible)
                {
                    return;
                }
                _isVisible = value;
                OnPropertyChanged();
            }
        }

        public StreamTypesConnectionStatusViewModel StreamTypesConnectionStatusViewModel { get; }
        public PortsCheckerViewModel PortsCheckerViewModel { get; }

        internal SimpleLogVisualizerViewModel(NetworkPortsCollectionAvailabilityChecker portsCollectionChecker, 
                                              INetworkPortsDescriptionsProvider descriptionsProvider,
                                              ChannelConnectionSettings channelConnectionSettings)
        {
            StreamTypesConnectionStatusViewModel = new StreamTypesConnectionStatusViewModel();
            // The checker, provider and settings are forwarded unchanged; the ports checker
            // subscribes to the checker and provider in its constructor.
            PortsCheckerViewModel = new PortsCheckerViewModel(portsCollectionChecker, descriptionsProvider, channelConnectionSettings);
        }

        public void Stop()
        {
            StreamTypesConnectionStatusViewModel.Stop();
            PortsCheckerViewModel.Stop();
        }

        public void Clear()
        {
            StreamTypesConnectionStatusViewModel.Clear();
            PortsCheckerViewModel.Clear();
        }

        /// <summary>
        /// Raw events are not passed to PortsCheckerViewModel; its rows change only through
        /// descriptions-provider and checker events.
        /// </summary>
        public void ProcessEvent(RawEvent rawEvent)
        {
            StreamTypesConnectionStatusViewModel.ProcessEvent(rawEvent);
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Only the ports checker is disposed, which detaches its checker and provider handlers;
        /// the stream status view model is not released here.
        /// </summary>
        public void Dispose()
        {
            PortsCheckerViewModel.Dispose();
        }
    }
}
