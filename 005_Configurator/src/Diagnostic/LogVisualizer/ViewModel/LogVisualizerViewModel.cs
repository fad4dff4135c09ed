/*
 * Top-level dialog view model for the log visualizer, combining a simple view of stream and port
 * status with an advanced raw log view. Each public call is fanned out to the children that
 * support it. Stop reaches only the simple one, since the advanced view model has no Stop.
 */
using System;
using Gardalor.RealTimeFrameProviding;
using Configurator.Diagnostic.LogVisualizer.View;
using Configurator.TabCameras.NetworkPortsSetup;
using Configurator.TabCameras.NetworkPortsSetup.Model;
using GUISDK.GuiEngine;

namespace Configurator.Diagnostic.LogVisualizer.ViewModel
{
    /// <summary>
    /// Names LogVisualizerView as the view for this view model.
    /// </summary>
    [ViewAttribute(typeof(LogVisualizerView))]
    internal class LogVisualizerViewModel : ViewModelWithOkCancelOptions, IDisposable
    {
        public SimpleLogVisualizerViewModel SimpleLogVisualizerViewModel { get; }
        public AdvancedLogVisualizerViewModel AdvancedLogVisualizerViewModel { get; }

        /// <summary>
        /// The port checker, descriptions provider and channel settings go only to the simple view
        /// model, whose ports checker subscribes to the checker and provider events; the title goes
        /// to the OK/Cancel base.
        /// </summary>
        internal LogVisualizerViewModel(NetworkPortsCollectionAvailabilityChecker portsCollectionChecker, 
                                        INetworkPortsDescriptionsProvider descriptionsProvider,
                                        string title, 
                                        ChannelConnectionSettings channelConnectionSettings) : base(title)
        {
            SimpleLogVisualizerViewModel = new SimpleLogVisualizerViewModel(portsCollectionChecker, descriptionsProvider, channelConnectionSettings);
            AdvancedLogVisualizerViewModel = new AdvancedLogVisualizerViewModel();
        }

        public void Clear()
        {
            AdvancedLogVisualizerViewModel.Clear();
            SimpleLogVisualizerViewModel.Clear();
        }

        public void Stop()
        {
            SimpleLogVisualizerViewModel.Stop();
        }

        public void ProcessEvent(RawEvent rawEvent)
        {
            AdvancedLogVisualizerViewModel.ProcessEvent(rawEvent);
            SimpleLogVisualizerViewModel.ProcessEvent(rawEvent);
        }

        public void Dispose()
        {
            AdvancedLogVisualizerViewModel.Dispose();
            SimpleLogVisualizerViewModel.Dispose();
        }
    }
}
